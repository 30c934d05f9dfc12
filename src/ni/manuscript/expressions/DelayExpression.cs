/*
 * Waits a configured number of milliseconds of accumulated frame time, then lets the script
 * continue. The time is read from "time" in milliseconds and kept as seconds. Each execute
 * subtracts deltaTime and returns false until the remaining time drops below zero. It then rearms
 * itself to the full duration so the same instance can wait again.
 */
using ni.serialization;

namespace ni.manuscript.expressions {
    public class DelayExpression : BaseExpression {
        private int myTime; // миллисекунды.
        private float myFloatTime; // секунды.
        /// <summary>
        /// Countdown in seconds, reloaded from myFloatTime on unSerialize, clone and each
        /// completion.
        /// </summary>
        private float myRemainingTime;
        
        public DelayExpression() : base("delay") { }

        public override IManuscriptExpression create() { return new DelayExpression(); }
        
        public override IManuscriptExpression clone() {
            var res = (DelayExpression)base.clone();
            
            res.myTime = myTime;
            res.myFloatTime = myTime / 1000f;
            res.myRemainingTime = myFloatTime;
            
            return res;
        }

        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);
            serializer.add("time", myTime);
        }

        public override void unSerialize(JsonSerializer serializer) {
            base.unSerialize(serializer);
            myTime = serializer.getInt("time", 0);
            myFloatTime = myTime / 1000f;
            myRemainingTime = myFloatTime;
        }

        public override bool execute(Manuscript script, float deltaTime) {
            // Strict "< 0" check: with "time" 500 and frames of 0.2s the countdown goes 0.3, 0.1,
            // -0.1, so the third call returns true; reaching exactly zero waits one more call.
            myRemainingTime -= deltaTime;
            if (myRemainingTime < 0) {
                myRemainingTime = myFloatTime;
                return true;
            }

            return false;
        }
    }
}
