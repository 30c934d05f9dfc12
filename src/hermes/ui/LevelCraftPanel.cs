/*
 * Keeps one row per special resource that shows its icon and count, and keeps those rows stacked
 * in a column. When a level loads, initialize subscribes an updater to every variable in the
 * special.resource group. Each value change then reaches setSpecialResourceComponentValue. A
 * nonzero value creates or updates the row for that variable. A zero value destroys the row and
 * packs the remaining rows upward. The list and the map always hold the same names: the list gives
 * display order and the map gives lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Collections;
using App.Math;
using AppGlobals;
using EditorFactories;
using ni.events;
using ni.game;
using ni.game.based;
using ni.game.based.text;
using ni.game.logic.actions;
using ni.utils;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using ni.ui;
using UnityEngine;

namespace hermes.ui {
    public class LevelCraftPanel : UIWindowBase {
        private static Str strSpecialResourceComponentPath = Str.create("Data/Windows/SpecialResourceComponent");
        private static Str strSpecialResources = Str.create("special.resource");
        /// <summary>
        /// Layout of the column: the first row sits at (topX, topY), each later row is stepY lower,
        /// and at most maxDisplayed rows are visible at once.
        /// </summary>
        private int maxDisplayed = 5;
        private float topX = -0.92f;
        private float topY = 1.06f;
        private float stepY = -0.7f;
        /// <summary>
        /// Number of rows currently occupying a visible slot; it is also the slot index for the
        /// next row added.
        /// </summary>
        private int currentlyDisplayed = 0;

        private List<CalcVarBase> myVariables = null;

        /// <summary>
        /// Names in the order their rows were created, so rows keep their place when another row is
        /// removed.
        /// </summary>
        private List<Str> mySpecialResourceList = new List<Str>();
        private HashMap<Str, SpecialResourceComponent> mySpecialResourceComponentsMap = new HashMap<Str, SpecialResourceComponent>();

        /// <summary>
        /// One row of the column, loaded from strSpecialResourceComponentPath; onCreated must run
        /// before setIcon or setValue, since both use the children it looks up.
        /// </summary>
        class SpecialResourceComponent : UIWindowBase {
            private TextObjectTMP specialResourceCount;
            private MeshAnimatorObject specialResourceIcon;

            public SpecialResourceComponent() {
            }

            protected override void onCreated() {
                specialResourceCount = getChildByName<TextObjectTMP>("SpecialResourceCount");
                specialResourceIcon = getChildByName<MeshAnimatorObject>("SpecialResourceIcon");
            }

            /// <summary>
            /// Uses the variable name as the mesh name, shows it as a still frame with no shadow,
            /// and scales it to fit a 0.8 by 0.8 box.
            /// </summary>
            public void setIcon(Str varName) {
                specialResourceIcon.setMesh(varName);
                specialResourceIcon.myMeshAnimator.setPlaying(false);

                ni.animation.mesh.MeshAnimator shadow = specialResourceIcon.myMeshAnimator.getShadow();
                if (shadow != null) {
                    shadow.setActive(false);
                }

                var bounds = specialResourceIcon.myMeshAnimator.recalculateBounds();
                var aabb = specialResourceIcon.getAABBSize();
                // The smaller ratio wins so that neither side exceeds 0.8, and the aspect ratio is
                // kept; an icon 1.6 wide and 0.4 high gets min(0.5, 2) = 0.5, giving 0.8 by 0.2.
                var scale = Mathf.Min(0.8f / aabb.x, 0.8f / aabb.y);

                specialResourceIcon.transform.localScale = new Vector3(scale, scale, 1);
                // The scale is written both to the Unity transform and to TransformDataComponent,
                // which keeps the two in step; the position below is set the same way.
                specialResourceIcon.TransformDataComponent.SetScale(scale, scale);

                // Shifts the icon by its scaled bounds center, so the drawn mesh is centered on
                // the row's origin whatever the mesh's own pivot.
                specialResourceIcon.transform.localPosition = new Vector3(-bounds.center.x * scale, -bounds.center.y * scale, 0);
                specialResourceIcon.TransformDataComponent.SetPosition(new Vector3(-bounds.center.x * scale, -bounds.center.y * scale, 0));
            }

            public void setValue(int value) {
                specialResourceCount.setText(value.ToString(), string.Empty);
            }
        }

        private List<SpecialResourceAmountUpdater> myUpdaters = new List<SpecialResourceAmountUpdater>();

        /// <summary>
        /// Forwards every value change of one special-resource variable to the panel, under the
        /// variable's name.
        /// </summary>
        class SpecialResourceAmountUpdater : HookSubscriber {
            private Str myVarName;
            private int myVarValue;
            private LevelCraftPanel myPanel;

            public SpecialResourceAmountUpdater(LevelCraftPanel panel, CalcVarBase calcVar) : base(null) {
                myPanel = panel;
                myVarName = calcVar.getName();

                // The returned id is kept in the handler below, so the listener can be removed
                // from the same variable later.
                ulong listenerId = calcVar.addValueListener(varListenerHolder);

                addHandler(delegate() {
                    calcVar.removeValueListener(listenerId);
                });
            }

            public Str getVarName() {
                return myVarName;
            }

            public void varListenerHolder(CalcVarBase calcVar, IComparable oldValue, IComparable newValue) {
                // The new value is converted to int first, so any comparable numeric value can
                // drive the count text.
                myVarValue = TypeConvert.asInt(newValue);
                myPanel.setSpecialResourceComponentValue(myVarName, myVarValue);
            }
        }

        protected override void onCreated() {
            // Rows are built from level data, so the subscription waits for each level load.
            Globals.Events.registerListener(delegate(LevelLoadedEvent evn) {
                initialize();
            });
            Globals.Events.registerListener(delegate(LevelUnLoadedEvent evn) {
            });
        }

        public void setSpecialResourceComponentValue(Str varName, int varValue) {
            // A count of zero means the resource is gone, so its row is removed rather than shown
            // with 0.
            if (varValue == 0) {
                removeSpecialResourceComponent(varName);
                return;
            }

            SpecialResourceComponent comp = mySpecialResourceComponentsMap.GetValue(varName);
            // The first nonzero value for a name creates the row and records it in both the map
            // and the list before it is placed.
            if (comp == null) {
                comp = Globals.Windows.createAsControl<SpecialResourceComponent>("SpecialResourceComponent");
                comp.loadFromFile(strSpecialResourceComponentPath);

                comp.setIcon(varName);

                mySpecialResourceComponentsMap.Put(varName, comp);
                mySpecialResourceList.Add(varName);

                addSpecialResourceComponent(comp);
            }
            comp.setValue(varValue);
        }

        private void addSpecialResourceComponent(SpecialResourceComponent specialResourceComponent) {
            // The row goes to the slot given by currentlyDisplayed; slot 2, for example, is at y =
            // 1.06 + (-0.7 × 2) = -0.34.
            addChild(specialResourceComponent, new Vector3(topX, topY + (stepY * currentlyDisplayed), 0), false);

            // Only the first maxDisplayed rows get a slot and a scale-in tween; later rows are
            // added but kept inactive until a removal frees a slot.
            if (currentlyDisplayed < maxDisplayed) {
                currentlyDisplayed++;

                IDisposableHandle tween = TweenFactory.CreateTransformScaleSingleTween(specialResourceComponent.transform, true);
                tween.Play(true);
                TweenManager.AddTween(tween);

                // The tween's lifetime is tied to the row, so destroying the row also unregisters
                // and destroys its tween.
                specialResourceComponent.addDestroyHandler(delegate {
                    TweenManager.RemoveTween(tween);
                    tween.destroy(false);
                });
            } else {
                specialResourceComponent.setActive(false);
            }
        }

        /// <summary>
        /// Names with no row are ignored, so a zero value for a resource that was never shown does
        /// nothing.
        /// </summary>
        public void removeSpecialResourceComponent(Str varName) {
            SpecialResourceComponent comp = mySpecialResourceComponentsMap.GetValue(varName);
            if (comp != null) {
                mySpecialResourceComponentsMap.Remove(varName);
                mySpecialResourceList.Remove(varName);

                comp.destroy();
                updateSpecialResourceComponentsPosition();
            }
        }

        /// <summary>
        /// Walks the names in creation order and puts the first maxDisplayed rows back into
        /// consecutive slots, activating any rows that were hidden. Rows past the limit are not
        /// touched and stay hidden. The loop also recomputes currentlyDisplayed.
        /// </summary>
        private void updateSpecialResourceComponentsPosition() {
            IEnumerator iter = mySpecialResourceList.GetEnumerator();
            currentlyDisplayed = 0;
            while (iter.MoveNext()) {
                if (currentlyDisplayed < maxDisplayed) {
                    SpecialResourceComponent comp = mySpecialResourceComponentsMap.GetValue((Str)iter.Current);
                    comp.setActive(true);
                    comp.transform.localPosition = new Vector3(topX, topY + stepY * currentlyDisplayed, 0);
                    currentlyDisplayed++;
                } else {
                    break;
                }
            }
        }

        /// <summary>
        /// Gets the current level's special-resource variables and creates one updater for each,
        /// which also registers its value listener.
        /// </summary>
        public void initialize() {
            myVariables = Globals.MainLogic.getVariables(strSpecialResources);

            myUpdaters.Clear();
            for (int i = 0; i < myVariables.Count; i++) {
                myUpdaters.Add(new SpecialResourceAmountUpdater(this, myVariables[i]));
            }
        }
    }
}
