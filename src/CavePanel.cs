// A yeti cave: its cells (YetiCave panels) are told their place in the cave, in reading order.
public class CavePanel
{
	public class Info
	{
		public int Index;
	}
}
