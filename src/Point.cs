// A cell position on the 9x9 board: X grows to the right, Y grows upward (0 is the bottom row).
public struct Point
{
	public int X;
	public int Y;

	public Point(int x, int y)
	{
		X = x;
		Y = y;
	}

	public override string ToString()
	{
		return "(" + X + ", " + Y + ")";
	}
}
