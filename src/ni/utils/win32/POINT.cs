/*
 * Holds a pair of integer x and y coordinates.
 */
namespace ni.utils.win32
{
	public struct POINT
	{
		public int x;
		public int y;
	}
}
