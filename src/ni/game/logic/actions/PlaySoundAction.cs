/*
 * Plays sounds for an entity and keeps track of lasting ones on its WorkBlackboard. process passes
 * the action's sound settings to processAudioSource. A count of zero or less starts a source that
 * is kept under a label, replacing any source already there, while a positive count plays a
 * one-shot sound and schedules the remaining repeats on the primary ticker. stopAudioSource
 * releases the source stored under a label.
 */
using App.Collections;
using App.Data;
using AppGlobals;
using Events;
using ni.events;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils.str;
using UnityEngine;

namespace ni.game.logic.actions {
    public class PlaySoundAction : ActionBase {
        public PlaySoundAction() {
        }

        public override ActionBase createInstance() {
            return new PlaySoundAction {
                soundPath = soundPath,
                mySoundLabel = mySoundLabel,
                mySoundDelayBetweenSounds = mySoundDelayBetweenSounds,
                mySoundCount = mySoundCount,
                mySoundDuringAction = mySoundDuringAction
            };
        }

        public override void loadFromJson(JsonSerializer json) {
            base.loadFromJson(json);
        }

        public override void process(FeatureBase feature, Entity entity, VoidCallback complete) {
            if (checkAllConditions(entity)) {
                processAudioSource(entity, soundPath, mySoundCount, mySoundDelayBetweenSounds, mySoundLabel);
            }

            complete();
        }

        public static void stopAudioSource(App.Caching.Entity entity, Str soundLabel) {
            WorkBlackboard o = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);

            // Only a value that is an AudioSource is released; any other value under the label is
            // ignored.
            AudioSource audioSource = o.values.GetValue(soundLabel) as AudioSource;
            if (audioSource != null) {
                Globals.Objects.RemoveSource(audioSource);
            }
        }

        public static void processAudioSource(App.Caching.Entity entity, string soundPath, int count, int delayBetweenSounds,
            Str soundLabel) {
            if (count <= 0) {
                WorkBlackboard myComponentsLabeledVariables = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);

                AudioSource audioSource = myComponentsLabeledVariables.values.GetValue(soundLabel) as AudioSource;
                // Any source already under this label is released first, so one label holds at
                // most one playing source.
                if (audioSource != null) {
                    Globals.Objects.RemoveSource(audioSource);
                }

                audioSource = Globals.Objects.PlaySound(soundPath, true, -1);

                // If playback fails, the label is cleared so that no stale source stays behind.
                if (audioSource == null) {
                    myComponentsLabeledVariables.values.Remove(soundLabel);
                    return;
                }

                myComponentsLabeledVariables.values.Put(soundLabel, audioSource);
                return;
            }

            // we use pooling only for one-shot sounds
            AudioSource audioSourceCur = Globals.Objects.PlaySound(soundPath, false, 8);
            if (audioSourceCur == null) {
                return;
            }

            // Without a clip there is no length to space repeats by, so no repeats are scheduled.
            if (audioSourceCur.clip == null) {
                return;
            }

            float clipLength = audioSourceCur.clip.length;
            // One play has already started, so count - 1 repeats remain. The interval is the clip
            // length plus the delay: a 2.5 s clip with a 500 ms delay gives a job every 3000 ms.
            if (count > 1) {
                Job idJob = Globals.PrimaryTicker.CreateJob((int)(clipLength * 1000f + delayBetweenSounds),
                    delegate {
                        Globals.Objects.TryPlaySound(soundPath, false, 8, false);
                    }, "soundRepeater", true, count - 1);

                LevelObject levelObject = LevelObject.getLevelObject();
                levelObject.addDestroyHandler(
                    new HookHandler(() => { Globals.PrimaryTicker.CancelJob(idJob); })); // if we reload level all job should be killed
            }
        }
    }
}
