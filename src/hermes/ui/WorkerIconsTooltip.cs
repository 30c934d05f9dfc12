/*
 * Shows a row of worker head icons in a tooltip window. getWorkerIconsTooltip creates, loads and
 * registers one shared window on first use. onCreated finds the icon container and saves its start
 * position. setWorkersAmount then grows a static pool of icons as needed, turns on as many as
 * asked and shifts the container left. The window, pool and container are static and shared by
 * every instance, and the container must be found before the pool can grow.
 */
using System.Collections.Generic;
using App.Math;
using AppGlobals;
using ni.game.based;
using ni.game.tutorial;
using ni.ui;
using ni.utils.str;
using UnityEngine;

namespace hermes.ui
{
    public class WorkerIconsTooltip : UIWindowBase
    {
        //=========================================
        //				VARIABLE
        //=========================================
        private static WorkerIconsTooltip myWorkerIconsTooltip;
        private static NIContainer myIconsContainer;
        private static List<MeshAnimatorObject> myIcons = new List<MeshAnimatorObject>();
        private static float xOffset = 0.24f;
        private static Vector3 myIconsContainerBasePosition;

        private static readonly Str str_zombiinbase = Str.create("zombiinbase");
        private static Str strWorkerIconsTooltipPath = Str.create("Data/Windows/WorkerIconsTooltip");

        //=========================================
        //				FUNCTION
        //=========================================
        public WorkerIconsTooltip()
        { }

        protected override void onCreated()
        {
            myIconsContainer = this.getChildByName<NIContainer>("IconsContainer");
            myIconsContainerBasePosition = myIconsContainer.transform.localPosition;
        }
        
        public void setWorkersAmount(int workersAmount)
        {
            // Zero or a negative count hides the whole container and leaves the icons' own states
            // as they were.
            if (workersAmount <= 0)
            {
                myIconsContainer.setActive(false);
                return;
            }
            
            myIconsContainer.setActive(true);
            // The pool only grows; icons left over from an earlier, larger count are kept and
            // switched off by the loop below.
            if (workersAmount > myIcons.Count)
            {
                growPool(workersAmount);
            }

            for (int i = 0; i < myIcons.Count; i++)
            {
                bool isActive = i < workersAmount;
                myIcons[i].setActive(isActive);
                
                // Darkening is applied only to icons that are switched on while the tutorial
                // darken mode is active.
                if(isActive && TutorialManager.isDarkenMode)
                    TutorialManager.setDarkenHSBA(myIcons[i].getEntity());
            }
            // For 3 workers the container moves by -3 * 0.24 / 2 = -0.36 on x from its saved base,
            // with its icons at x 0, 0.24 and 0.48 inside it.
            myIconsContainer.transform.localPosition = TransformUtils.IncrementX(myIconsContainerBasePosition, -workersAmount * xOffset / 2f);
        }

        public static void growPool(int size)
        {
            // Starts at the current pool size, so icon i sits at x = i * 0.24 in the container.
            // myIconsContainer is null until onCreated has run.
            for(int i = myIcons.Count; i < size; i++)
            {
                var mesh = BaseObject.createObject<MeshAnimatorObject>();
                mesh.name = "WorkerHead";
                mesh.setMesh(str_zombiinbase);
                mesh.setActive(false);
                myIcons.Add(mesh);
                myIconsContainer.addChild(mesh, new Vector3(i * xOffset, 0, 0));
            }
        }

        public static WorkerIconsTooltip getWorkerIconsTooltip()
        {
            if(myWorkerIconsTooltip == null)
            {
                // Built only on the first call; later calls return the cached window.
                myWorkerIconsTooltip = Globals.Windows.createAsControl<WorkerIconsTooltip>("WorkerIconsTooltip");
                myWorkerIconsTooltip.loadFromFile(strWorkerIconsTooltipPath);
                Globals.RegisterObject(myWorkerIconsTooltip);
            }
            return myWorkerIconsTooltip;
        }
    }
}
