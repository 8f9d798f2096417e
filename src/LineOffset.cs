// Which side of an outline BMTool.CreateBoundMeshFromBlocks sets its strip on.
public enum LineOffset
{
	Inner,
	Outer
}
