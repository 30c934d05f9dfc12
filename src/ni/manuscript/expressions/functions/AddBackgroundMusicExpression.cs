/*
 * Script command that crossfades background music to a named track through the global objects
 * holder, finishing in the same call. Track name and a loop flag are its only settings.
 */
using AppGlobals;
using ni.serialization;

namespace ni.manuscript.expressions.functions {
    public class AddBackgroundMusicExpression : BaseExpression {
        private string myName;
        private bool myLoop;

        public AddBackgroundMusicExpression() : base("addBackgroundMusic") { }
        public override IManuscriptExpression create() {
            return new AddBackgroundMusicExpression();
        }

        public override IManuscriptExpression clone() {
            var res = (AddBackgroundMusicExpression)base.clone();
            res.myName = myName;
            res.myLoop = myLoop;
            return res;
        }

        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);
            serializer.add("name", myName);
            // Loop is written only when false because unSerialize defaults a missing "loop" to
            // true, so the common looping case keeps the JSON short.
            if (!myLoop) {
                serializer.add("loop", myLoop);
            }
        }

        public override void unSerialize(JsonSerializer serializer) {
            myName = serializer.getString("name", string.Empty);
            myLoop = serializer.getBool("loop", true);
            base.unSerialize(serializer);
        }

        public override bool execute(Manuscript script, float deltaTime) {
            // Always returns true; the crossfade is started and not waited for.
            Globals.Objects.CrossfadeMusic(myName, myLoop);
            return true;
        }
    }
}
