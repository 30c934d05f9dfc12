/*
 * Waits until an animated Entity in a script variable plays a named sequence, with an optional
 * timeout and jump label. Each execute compares the animator's current sequence name with the
 * configured one and finishes on a match. It then calls clear, which resets the accumulated time.
 * Otherwise deltaTime is added until the timeout is reached, and then the script jumps to the
 * label named by the goto variable or the command just finishes.
 */
using App.Caching;
using App.Data;
using ni.serialization;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using ni.game.based;

namespace ni.manuscript.expressions.functions {
    public class CheckSequence : BinaryFunctionExpression {
        private string myGoto;				
        private string myTimeout;			// таймаут (строка, из результатов которой получается timeout)
        private float myTimeoutFloat;
        
        private float myCurrentTimeout;			// какой таймаут используется сейчас
        
        /// <summary>
        /// Compared against getCurrentSequenceName(false) with Str equality.
        /// </summary>
        private Str mySequence;			// название последовательности

        #region CONSTRUCT
        public CheckSequence() : base("checkSequence") { }

        public override IManuscriptExpression create() {
            return new CheckSequence();
        }

        public override IManuscriptExpression clone() {
            var res = (CheckSequence) base.clone();
            res.myGoto = myGoto;
            res.myTimeout = myTimeout;
            res.myTimeoutFloat = myTimeoutFloat;
            res.mySequence = mySequence;

            return res;
        }

        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);
            if (!Str.isNullOrEmpty(mySequence)) {
                serializer.add("sequence", mySequence);
            }

            if (!string.IsNullOrEmpty(myGoto)) {
                serializer.add("goto", myGoto);
            }

            if (!string.IsNullOrEmpty(myTimeout)) {
                serializer.add("timeout", myTimeout);
            }
        }

        public override void unSerialize(JsonSerializer serializer) {
            myGoto = serializer.getString("goto", string.Empty);
            myTimeout = serializer.getString("timeout", string.Empty);
            // No default is passed for "sequence", unlike goto and timeout.
            mySequence = serializer.getStr("sequence");
            
            // Example: "1500" gives 1.5 seconds; empty gives 0, so a sequence not already playing
            // ends the command on the first call.
            if (string.IsNullOrEmpty(myTimeout)) {
                myTimeoutFloat = 0;
            }else if (myTimeout == "-1") {
                myTimeoutFloat = float.MaxValue;
            } else {
                myTimeoutFloat = NIMathUtils.ParseToFloat(myTimeout) / 1000f;
            }
            
            base.unSerialize(serializer);	
        }
        #endregion

       
        public override bool execute(Manuscript script, float deltaTime) {
            VarExpression getObjectVarExpression = script.getVar(myVar1);
            Entity obj = getObjectVarExpression.getValueAsObject() as Entity;

            // A missing Entity or MeshAnimation never matches; only the timeout can end the wait
            // then.
            if (obj != null) {
                MeshAnimation meshAnimatorComponent = obj.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);

                if (meshAnimatorComponent != null && meshAnimatorComponent.Animator.getCurrentSequenceName(false) == mySequence) {
                    clear();
                    return true;
                }
            }
            
            myCurrentTimeout += deltaTime;
            if (myCurrentTimeout >= myTimeoutFloat) {
                if (!string.IsNullOrEmpty(myGoto)) {
                    // The label is the goto variable's value, and clear runs before the jump so a
                    // revisit starts from zero.
                    VarExpression varExprGoto = script.getVar(myGoto);
                    clear();
                    return script.gotoLabel(varExprGoto.getValue());
                } else {
                    clear();
                    return true;
                }
            }
            
            
            return false;
        }

        /// <summary>
        /// Resets the accumulated wait so the next run gets the full timeout.
        /// </summary>
        public override void clear() {
            base.clear();
            myCurrentTimeout = 0;
        }
    }
}
