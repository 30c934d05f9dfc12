/*
 * Concrete factory that produces MeshAnimatorEditorWindow instances through BaseObjectFabric.
 */
using EditorPanels;
using ni.game.based;

namespace EditorFactories {
    public class EditorWindowFabric : BaseObjectFabric<MeshAnimatorEditorWindow> {
        public EditorWindowFabric() : base(true, true) {
        }
    }
}
