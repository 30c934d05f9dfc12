/*
 * Plays the sound named myName and completes immediately. A pausable sound goes through PlaySound.
 * A non-pausable sound goes through TryPlaySound with fixed extra arguments.
 */
using UnityEngine;

using AppGlobals;

using S = ni.manuscript.expressions;
using U = ni.serialization;

namespace ni.manuscript.expressions.functions {
    public class PlaySoundExpression : BaseExpression {
        private string myName;
        private bool myLoop;
        private bool myIsPausable;

        public PlaySoundExpression() : base("playSound") {}

        public override S.IManuscriptExpression create() {
            return new PlaySoundExpression();
        }

        public override S.IManuscriptExpression clone() {
            PlaySoundExpression v = (PlaySoundExpression) base.clone();
            v.myName = myName;
            v.myLoop = myLoop;
            v.myIsPausable = myIsPausable;

            return v;
        }

        public override void serialize(U.JsonSerializer serializer) {
            base.serialize(serializer);
            serializer.add("name", myName);
            // Keys are written only when they differ from the unSerialize defaults, which are loop
            // false and isPausable true.
            if(myLoop) serializer.add("loop", myLoop);
            if(!myIsPausable) serializer.add("isPausable", myIsPausable);
        }

        public override void unSerialize(U.JsonSerializer serializer) {
            myName = serializer.getString("name", string.Empty);
            myLoop = serializer.getBool("loop", false);
            myIsPausable = serializer.getBool("isPausable", true);
            base.unSerialize(serializer);
        }

        public override bool execute(Manuscript script, float deltaTime) {
            // The pausable flag alone selects which Globals.Objects method plays the sound.
            if(myIsPausable) {
                Globals.Objects.PlaySound(myName, myLoop);
            } else {
                Globals.Objects.TryPlaySound(myName, myLoop, 8, false);    
            }
            return true;
        }
    }
}
