/*
 * Switches the animation sequence of an Entity held in a script variable to a configured name. The
 * animator is stopped first, and the new sequence is set from the stop callback, so the switch
 * happens once stopping completes. Missing entity or animation component leaves nothing changed,
 * and the command always returns true.
 */
using App.Caching;
using App.Data;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using ni.game.based;

namespace ni.manuscript.expressions.functions {
    public class ChangeSequenceExpression : BinaryFunctionExpression {
        private Str mySequence;			// название новой последовательности

        public ChangeSequenceExpression() : base("changeSequence") { }

        public override IManuscriptExpression create() {
            return new ChangeSequenceExpression();
        }

        public override IManuscriptExpression clone() {
            var res = (ChangeSequenceExpression) base.clone();
            res.mySequence = mySequence;
            return res;
        }

        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);
            if (!Str.isNullOrEmpty(mySequence)) {
                serializer.add("sequence", mySequence);
            }
        }

        public override void unSerialize(JsonSerializer serializer) {
            // No default is given for "sequence", unlike the string fields, so its value when
            // absent comes from getStr.
            mySequence = serializer.getStr("sequence");
            base.unSerialize(serializer);
        }

        public override bool execute(Manuscript script, float deltaTime) {
            VarExpression getObjectVarExpression = script.getVar(myVar1);

            Entity obj = getObjectVarExpression.getValueAsObject() as Entity;
            if (obj != null) {
                MeshAnimation 				meshAnimatorComponent = obj.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);

                if (meshAnimatorComponent != null) {
                    // The sequence is set inside the stop callback, which captures mySequence and
                    // the component; the command returns before that callback necessarily runs.
                    meshAnimatorComponent.Animator.stop(delegate {
						meshAnimatorComponent.Animator.setSequence(mySequence, false);
					});
                }
            }

            return true;
        }
    }
}
