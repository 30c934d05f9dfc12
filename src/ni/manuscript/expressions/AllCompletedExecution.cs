/*
 * Manuscript command "allCompleted" that holds child expressions and counts as finished only when
 * every child reports completion in the same call. Children are built from the "commands" array
 * when loaded, deep-copied on clone, and reset together through clear.
 */
using System;
using UnityEngine;

namespace ni.manuscript.expressions {
    public class AllCompletedExecution : BaseExpression {
        private IManuscriptExpression[] myCommands = new IManuscriptExpression[ 0 ];
        public AllCompletedExecution() : base("allCompleted") {
        }

        #region IManuscriptExpression implementation
        public override IManuscriptExpression create() {
            return new AllCompletedExecution();
        }
        public override IManuscriptExpression clone() {
            AllCompletedExecution result = (AllCompletedExecution)base.clone();
            // With no children, the clone keeps the empty array it received from create().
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
            ni.serialization.JsonSerializer.Array commands = serializer.getArray("commands");
            // Without a "commands" array the current children are kept. Each child is created from
            // its own node and then loads its own fields.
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
        /// Children run in order from the first on every call, so those that already returned true
        /// run again until all succeed in one pass. A false stops the loop and returns false. On
        /// success, all children are cleared before true is returned.
        /// </summary>
        public override bool execute(Manuscript script, float deltaTime) {
            for (int i = 0; i < myCommands.Length; i++) {
                IManuscriptExpression currExpression = myCommands[ i ];
                if (!currExpression.execute(script, deltaTime)) {
                    return false;
                }
            }
            clear();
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
