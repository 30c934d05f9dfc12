/*
 * Static holder for the greater-or-equal operator string used as a comparison token.
 */
namespace ni.game.logic
{
	public static class OP
	{
		public const string GREATER_OR_EQUAL = ">=";
	}
}
