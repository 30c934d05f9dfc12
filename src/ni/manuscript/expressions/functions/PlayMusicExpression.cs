/*
 * Plays the music track named myName through Globals.Objects.PlayMusic and completes immediately.
 * Looping defaults to true when the key is absent.
 */
using UnityEngine;

using AppGlobals;

using S = ni.manuscript.expressions;
using U = ni.serialization;

namespace ni.manuscript.expressions.functions {
    public class PlayMusicExpression : BaseExpression {
        private string myName;
        private bool myLoop;

        public PlayMusicExpression() : base("playMusic") {}

        public override S.IManuscriptExpression create() {
            return new PlayMusicExpression();
        }

        public override S.IManuscriptExpression clone() {
            PlayMusicExpression v = (PlayMusicExpression) base.clone();
            v.myName = myName;
            v.myLoop = myLoop;

            return v;
        }

        public override void serialize(U.JsonSerializer serializer) {
            base.serialize(serializer);
            serializer.add("name", myName);
            // Only a false loop value is written, matching the default of true in unSerialize.
            if(!myLoop) serializer.add("loop", myLoop);
        }

        public override void unSerialize(U.JsonSerializer serializer) {
            myName = serializer.getString("name", string.Empty);
            myLoop = serializer.getBool("loop", true);
            base.unSerialize(serializer);
        }

        public override bool execute(Manuscript script, float deltaTime) {
            Globals.Objects.PlayMusic(myName, myLoop);
            return true;
        }
    }
}
