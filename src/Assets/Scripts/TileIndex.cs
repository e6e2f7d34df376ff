/// <summary>
/// A mutable pair of integer tile coordinates, x and y.
/// </summary>
public class TileIndex
{
	public int x;
	public int y;

	public TileIndex(int _x, int _y)
	{
		x = _x;
		y = _y;
	}
}
