/*
 * Waits until a game object with the name held in the script variable myVar1 is found through
 * BaseObject._findChildByNameDeep, then stores its BaseObject component in the result variable. A
 * found object without that component counts as not found. While searching, execute returns false
 * and adds deltaTime to myCurrentTimeout. At the timeout it jumps to the goto label or just
 * completes, and clear resets the timer.
 */
using UnityEngine;

using S = ni.manuscript.expressions;
using U = ni.serialization;

namespace ni.manuscript.expressions.functions {
    public class FindByNameExpression : BinaryFunctionExpression {
        private string myGoto;
        private string myTimeout;
        /// <summary>
        /// The timeout in seconds, parsed from the millisecond string.
        /// </summary>
        private float myTimeoutFloat;
        private float myCurrentTimeout;

        public FindByNameExpression() : base("findByName") {}

        public override S.IManuscriptExpression create() {
            return new FindByNameExpression();
        }

        public override S.IManuscriptExpression clone() {
            FindByNameExpression v = (FindByNameExpression) base.clone();
            v.myGoto = myGoto;
            v.myTimeout = myTimeout;
            v.myTimeoutFloat = myTimeoutFloat;

            return v;
        }

        public override void serialize(U.JsonSerializer serializer) {
            base.serialize(serializer);

            if(!string.IsNullOrEmpty(myGoto)) serializer.add("goto", myGoto);
            if(!string.IsNullOrEmpty(myTimeout)) serializer.add("timeout", myTimeout);
        }

        public override void unSerialize(U.JsonSerializer serializer) {
            myGoto = serializer.getString("goto", string.Empty);
            myTimeout = serializer.getString("timeout", string.Empty);

            // Examples: empty gives 0, one attempt. "-1" gives float.MaxValue, effectively no
            // limit. "3000" gives 3 seconds.
            if(string.IsNullOrEmpty(myTimeout)) {
                myTimeoutFloat = 0;
            } else if(myTimeout == "-1"){
                myTimeoutFloat = float.MaxValue;
            } else {
                myTimeoutFloat = ni.utils.math.NIMathUtils.ParseToFloat(myTimeout)/1000.0f;
            }

            base.unSerialize(serializer);
        }

        public override bool execute(Manuscript script, float deltaTime) {
            S.VarExpression v1 = script.getVar(myVar1);
            var go = ni.game.based.BaseObject._findChildByNameDeep(v1.getValue());
            // Success needs both a matching game object and a BaseObject component on it.
            if(go != null) {
                var obj = go.GetComponent<ni.game.based.BaseObject>();
                if(obj != null) {
                    S.VarExpression result = script.getVar(myResultVarName);
                    result.setObjectValue(obj);
                    this.clear();
                    return true;
                }
            }

            // The timer advances only on calls that find nothing.
            myCurrentTimeout += deltaTime;

            if(myCurrentTimeout >= myTimeoutFloat) {
                if(!string.IsNullOrEmpty(myGoto)) {
                    S.VarExpression varLabel = script.getVar(myGoto);
                    this.clear();
                    // The label is the value of the variable named by myGoto, and the jump result
                    // is returned as the completion flag.
                    return script.gotoLabel(varLabel.getValue());
                } else {
                    this.clear();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The timer is reset so the instance can be run again.
        /// </summary>
        public override void clear() {
            base.clear();
            myCurrentTimeout = 0;
        }
    }
}
