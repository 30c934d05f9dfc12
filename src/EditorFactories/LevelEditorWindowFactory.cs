/*
 * Supplies LevelEditorWindow objects through BaseObjectFabric, passing the fixed flags true and
 * false to its base constructor.
 */
using EditorPanels;
using ni.game.based;

namespace EditorFactories
{
	public class LevelEditorWindowFactory : BaseObjectFabric<LevelEditorWindow>
	{
		public LevelEditorWindowFactory() : base(true, false)
		{
		}
	}
}
