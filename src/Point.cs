/// <summary>
/// A cell of a field: x is the column, y the row, row 0 at the bottom.
/// </summary>
public struct Point
{
	public int x;
	public int y;

	public Point(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
}
