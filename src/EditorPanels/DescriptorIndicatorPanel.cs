/*
 * Panel of three indicator buttons for the selected entity's mesh animation. It builds three
 * descriptor keys: the animator name, name#sequence, and name#sequence$boundName. For each key it
 * looks up a GameObjectDescriptor. A found key gets one HSBA tint, a collider and a click handler
 * that opens the descriptor's .txt file under Application.dataPath. A missing key gets the
 * opposite-signed tint and loses its collider. onCreated does not call base.onCreated, so the
 * fold-button wiring in FoldablePanel.onCreated is not run for this panel.
 */
using App.Data;
using AppGlobals;
using EditorFactories;
using ni.game.based;
using ni.game.logic;
using ni.ui;
using ni.utils.str;
using UnityEngine;

namespace EditorPanels
{
    public class DescriptorIndicatorPanel : FoldablePanel
    {
        private static readonly Str myFilePath = Str.create("Data/Windows/EditorDescriptorIndicatorPanel");

        private MeshAnimatorObject myNavigateToName;
        private MeshAnimatorObject myNavigateToSequenceName;
        private MeshAnimatorObject myNavigateToObjectName;

        protected override void onCreated()
        {
            panel = Globals.Windows.createAsControl<UIWindowBaseObject>("DescriptorIndicatorPanel");
            panel.loadFromFile(myFilePath);
            addChild(panel);

            myNavigateToName = getChildByName<MeshAnimatorObject>("DescriptorIndicatorName");
            myNavigateToSequenceName = getChildByName<MeshAnimatorObject>("DescriptorIndicatorSequence");
            myNavigateToObjectName = getChildByName<MeshAnimatorObject>("DescriptorIndicatorObjName");
        }

        /// <summary>
        /// The new modifier hides FoldablePanel.GetWidth, so a caller holding a FoldablePanel
        /// reference gets the base method instead of this one. This method returns nothing; it
        /// refreshes the three indicators, and it returns early when there is no single selection
        /// or no MeshAnimation.
        /// </summary>
        public new void GetWidth()
        {
            App.Caching.Entity descriptor = CheatController.GetKeyCheats().GetSingleSelected();
            if (descriptor == null)
            {
                return;
            }

            MeshAnimation ac = descriptor.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            if (ac == null)
            {
                return;
            }
            // sc is null when there is no NameBinding. The ?. then yields null, which concatenates
            // as empty. For example, "hero#idle$p1" with a binding becomes "hero#idle$" without
            // one.
            NameBinding sc = CheatController.GetKeyCheats().GetSingleSelected().GetComponentById<NameBinding>(NameBinding.TypeId);

            Str pathName = ac.Animator.getName();
            string sequenceName = pathName.String + "#" + ac.Animator.getCurrentSequenceName(false);
            string stateString = sequenceName + "$" + sc?.BoundName;

            GameObjectDescriptor myDescriptor = Globals.Descriptors.getGameObjectDescriptor(Str.create(stateString));

            if (myDescriptor != null)
            {
                // Found and missing descriptors get opposite signs of the same first HSBA
                // component, and the collider is added or removed to match, so only found keys are
                // clickable.
                myNavigateToObjectName.myMeshAnimator.RendererHolder.setHSBA(new UnityEngine.Vector4(99.7f, 0, 0, 1));
                myNavigateToObjectName.myMeshAnimator.addCollider(null);

                // The file name is resolved at refresh time and captured by the click closure.
                string myDescriptorFileName = Globals.GetBootManager().getGameDataModel().getGameObjectDescriptorFileName(myDescriptor);

                myNavigateToObjectName.myMeshAnimator.setLBClickListener(() =>
                {
                    FileOpener.Open($"{Application.dataPath}/{myDescriptorFileName}.txt");
                });
            }
            else
            {
                myNavigateToObjectName.myMeshAnimator.RendererHolder.setHSBA(new UnityEngine.Vector4(-99.7f, 0, 0, 1));
                myNavigateToObjectName.myMeshAnimator.removeCollider();
            }


            myDescriptor = Globals.Descriptors.getGameObjectDescriptor(Str.create(sequenceName));

            if (myDescriptor != null)
            {
                myNavigateToSequenceName.myMeshAnimator.RendererHolder.setHSBA(new UnityEngine.Vector4(99.7f, 0, 0, 1));
                myNavigateToSequenceName.myMeshAnimator.addCollider(null);

                string myDescriptorFileName = Globals.GetBootManager().getGameDataModel().getGameObjectDescriptorFileName(myDescriptor);

                myNavigateToSequenceName.myMeshAnimator.setLBClickListener(() =>
                {
                    FileOpener.Open($"{Application.dataPath}/{myDescriptorFileName}.txt");
                });
            }
            else
            {
                myNavigateToSequenceName.myMeshAnimator.RendererHolder.setHSBA(
                    new UnityEngine.Vector4(-99.7f, 0, 0, 1));
                myNavigateToSequenceName.myMeshAnimator.removeCollider();
            }

            myDescriptor = Globals.Descriptors.getGameObjectDescriptor(pathName);

            if (myDescriptor != null)
            {
                myNavigateToName.myMeshAnimator.RendererHolder.setHSBA(new UnityEngine.Vector4(99.7f, 0, 0, 1));
                myNavigateToName.myMeshAnimator.addCollider(null);

                string myDescriptorFileName = Globals.GetBootManager().getGameDataModel().getGameObjectDescriptorFileName(myDescriptor);

                myNavigateToName.myMeshAnimator.setLBClickListener(() =>
                {
                    FileOpener.Open($"{Application.dataPath}/{myDescriptorFileName}.txt");
                });
            }
            else
            {
                myNavigateToName.myMeshAnimator.RendererHolder.setHSBA(new UnityEngine.Vector4(-99.7f, 0, 0, 1));
                myNavigateToName.myMeshAnimator.removeCollider();
            }
        }
    }
}
