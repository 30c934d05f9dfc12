/*
 * Declares an enum backed by uint that has no members.
 */
namespace ni.utils.win32
{
	public enum WM : uint
	{
	}
}
