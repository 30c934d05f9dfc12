/*
 * Adds a result variable name to the base expression, carried through clone and stored under
 * "result".
 */
using UnityEngine;

namespace ni.manuscript.expressions {
    public class BaseFunctionExpression : BaseExpression {
        protected string myResultVarName;
        public BaseFunctionExpression(string command) : base(command) {
        }
        #region BaseExpression overrides
        /// <summary>
        /// Keeps the same command name, so the base clone returns a BaseFunctionExpression.
        /// </summary>
        public override IManuscriptExpression create() {
            return new BaseFunctionExpression(getCommand());
        }

        public override IManuscriptExpression clone() {
            BaseFunctionExpression result = (BaseFunctionExpression)(base.clone());
            result.myResultVarName = myResultVarName;
            return result;
        }

        /// <summary>
        /// The result name is written only when non-empty, ahead of the base fields.
        /// </summary>
        public override void serialize(ni.serialization.JsonSerializer serializer) {
            if (!string.IsNullOrEmpty(myResultVarName)) {
                serializer.add("result", myResultVarName);
            }
            base.serialize(serializer);
        }

        public override void unSerialize(ni.serialization.JsonSerializer serializer) {
            // A missing "result" becomes an empty string rather than null.
            myResultVarName = serializer.getString("result", string.Empty);
            base.unSerialize(serializer);
        }
        #endregion
    }
}
