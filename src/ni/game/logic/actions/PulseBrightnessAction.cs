/*
 * Starts a mesh-animator tween on an entity for a fixed time and then stops it. The tween is
 * registered under "pulseBrightness" on the entity's TweenManager and with the global tween
 * manager. A secondary-ticker job stops and destroys it after the configured duration, and a
 * destroy hook on the animator cancels that job and tears the tween down if the animator is
 * destroyed.
 */
using App.Collections;
using App.Data;
using AppGlobals;
using EditorFactories;
using Events;
using ni.ai.b3;
using ni.events;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using UnityEngine;

namespace ni.game.logic.actions {
    public class PulseBrightnessAction : ActionBase {
        public static readonly Str str_pulseBrightness = Str.create("pulseBrightness");
        private int myDuration;

        public PulseBrightnessAction() {
        }

        public override ActionBase createInstance() {
            return new PulseBrightnessAction();
        }

        public override void loadFromJson(JsonSerializer actionJson) {
            base.loadFromJson(actionJson);
            // Milliseconds, passed straight to the ticker job as its delay; a missing key gives
            // 1000.
            myDuration = actionJson.getInt("duration", 1000);
        }

        public override void process(FeatureBase feature, Entity entity, VoidCallback complete) {
            if (!EntityUtils.isEntityValid(entity)) {
                complete();
                return;
            }

            if (checkAllConditions(entity)) {
                MeshAnimation meshAnimator = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
                Events.TweenManager ccl = entity.GetComponentById<Events.TweenManager>(Events.TweenManager.TypeId);
                if (meshAnimator != null) {
                    IDisposableHandle tween = TweenFactory.CreateMeshAnimatorTween(meshAnimator.Animator, false);
                    ccl.AddTween(str_pulseBrightness, tween);
                    EditorFactories.TweenManager.AddTween(tween);
                    // The job closes over this tween, so each call stops its own tween even when
                    // the action runs again on the same entity.
                    Job idJob = Globals.SecondaryTicker.CreateJob(myDuration,
                        delegate {
                            tween.Stop(false);
                            tween.destroy(false);
                        }, "stopPulse", false, 0);

                    // The hook covers an animator destroyed before the timer fires: it cancels the
                    // pending job and tears the tween down itself.
                    meshAnimator.Animator.addDestroyHandler(new HookHandler(delegate {
                        Globals.SecondaryTicker.CancelJob(idJob);
                        tween.Stop(false);
                        tween.destroy(false);
                    })); // if we reload level all job should be killed
                }
            }

            complete();
        }
    }
}
