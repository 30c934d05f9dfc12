/*
 * Manuscript expression "allCompletedExpression" that runs its children and stores in a named
 * variable whether all of them completed, while itself always finishing at once. Its result name
 * and children load from "result" and "commands", and clone deep-copies the children.
 */
using System;
using UnityEngine;

namespace ni.manuscript.expressions {
    public class AllCompletedExpression : BaseExpression {
        /// <summary>
        /// Name of the variable that receives the boolean outcome; it is empty when "result" is
        /// absent.
        /// </summary>
        protected string myResultVarName;
        private IManuscriptExpression[] myCommands = new IManuscriptExpression[ 0 ];
        public AllCompletedExpression() : base("allCompletedExpression") {
        }

        #region IManuscriptExpression implementation
        public override IManuscriptExpression create() {
            return new AllCompletedExpression();
        }
        /// <summary>
        /// Copies the result name explicitly, because base.clone carries only the label.
        /// </summary>
        public override IManuscriptExpression clone() {
            AllCompletedExpression result = (AllCompletedExpression)base.clone();
            result.myResultVarName = myResultVarName;
            if (myCommands.Length > 0) {
                result.myCommands = new IManuscriptExpression[ myCommands.Length ];
                for (int i = 0; i < myCommands.Length; i++) {
                    result.myCommands[i] = myCommands[i].clone();
                }
            }
            return result;
        }
        public override void serialize(ni.serialization.JsonSerializer serializer) {
            base.serialize(serializer);
            // The result name is written only when non-empty, which matches the empty default in
            // unSerialize.
            if (!string.IsNullOrEmpty(myResultVarName)) {
                serializer.add("result", myResultVarName);
            }
            if (myCommands.Length > 0) {
                ni.serialization.JsonSerializer.Array arr = serializer.addArray("commands", null);
                for (int i = 0; i < myCommands.Length; i++) {
                    IManuscriptExpression expression = myCommands[ i ];
                    expression.serialize(arr.addItem());
                }
            }
        }

        public override void unSerialize(ni.serialization.JsonSerializer serializer) {
            base.unSerialize(serializer);
            this.myResultVarName = serializer.getString("result", string.Empty);
            ni.serialization.JsonSerializer.Array commands = serializer.getArray("commands");
            // Without a "commands" array the current children are kept. Each child is created from
            // its node and then loads its own fields.
            if (commands != null) {
                myCommands = new IManuscriptExpression[ commands.size() ];
                for (int i = 0; i < commands.size(); i++) {
                    ni.serialization.JsonSerializer commandSerializer = commands.getItem(i);
                    myCommands[ i ] = Manuscript.createExpression(commandSerializer);
                    myCommands[ i ].unSerialize(commandSerializer);
                }
            }
        }
        /// <summary>
        /// Unlike AllCompletedExecution, it returns true even when a child does not complete. The
        /// first child returning false sets the variable to false and skips the rest; if all
        /// succeed, the variable is set to true. Children are not cleared here.
        /// </summary>
        public override bool execute(Manuscript script, float deltaTime) {
            VarExpression var = script.getVar(myResultVarName);
            for (int i = 0; i < myCommands.Length; i++) {
                IManuscriptExpression currExpression = myCommands[ i ];
                if (!currExpression.execute(script, deltaTime)) {
                    var.setValue(false);
                    return true;
                }
            }

            var.setValue(true);
            return true;
        }

        public override void clear() {
            base.clear();
            for (int i = 0; i < myCommands.Length; i++) {
                myCommands[ i ].clear();
            }
        }
        #endregion
    }
}
