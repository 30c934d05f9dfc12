/*
 * Fabric for UIWindowBaseObject that passes false and true to its base constructor.
 */
using ni.game.based;

namespace ni.ui
{
	public class SplashWindowFabric : BaseObjectFabric<UIWindowBaseObject>
	{
		public SplashWindowFabric()
			: base(false, true)
		{
		}
	}
}
