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
            WorkBlackboard o = entity.getComponent<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);

            AudioSource audioSource = o.values.get(soundLabel) as AudioSource;
            if (audioSource != null) {
                Globals.Objects.stopSound(audioSource);
            }
        }

        public static void processAudioSource(App.Caching.Entity entity, string soundPath, int count, int delayBetweenSounds,
            Str soundLabel) {
            if (count <= 0) {
                WorkBlackboard myComponentsLabeledVariables = entity.getComponent<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);

                AudioSource audioSource = myComponentsLabeledVariables.values.get(soundLabel) as AudioSource;
                if (audioSource != null) {
                    Globals.Objects.stopSound(audioSource);
                }

                audioSource = Globals.Objects.playSound(soundPath, true, -1);

                if (audioSource == null) {
                    myComponentsLabeledVariables.values.remove(soundLabel);
                    return;
                }

                myComponentsLabeledVariables.values.put(soundLabel, audioSource);
                return;
            }

            // we use pooling only for one-shot sounds
            AudioSource audioSourceCur = Globals.Objects.playSound(soundPath, false, 8);
            if (audioSourceCur == null) {
                return;
            }

            if (audioSourceCur.clip == null) {
                return;
            }

            float clipLength = audioSourceCur.clip.length;
            if (count > 1) {
                Job idJob = Globals.PrimaryTicker.schedule((int)(clipLength * 1000f + delayBetweenSounds),
                    delegate {
                        Globals.Objects.playSound(soundPath, false, 8, false);
                    }, "soundRepeater", true, count - 1);

                LevelObject levelObject = LevelObject.getLevelObject();
                levelObject.addDestroyHandler(
                    new HookHandler(() => { Globals.PrimaryTicker.cancel(idJob); })); // if we reload level all job should be killed
            }
        }
    }
}
