/*
 * Registers objects from a script variable with the TutorialManager. With "addAll" set the
 * variable is read as a List<Entity> and every item is added; otherwise it is read as a single
 * Entity. When the expected shape does not match, the value is tried as a BaseObject instead. The
 * command always finishes in one call.
 */
using System.Collections.Generic;
using Events;
using ni.game.based;
using ni.game.tutorial;
using ni.serialization;

namespace ni.manuscript.expressions.functions {
	public class AddTutorialObject : BinaryFunctionExpression {
		/// <summary>
		/// Written to JSON only when true, matching the false default on read.
		/// </summary>
		private bool myAddAll;

		public AddTutorialObject() : base("addTutorialObject") { }

		public override IManuscriptExpression create() {
			return new AddTutorialObject();
		}

		public override IManuscriptExpression clone() {
			var res = (AddTutorialObject) base.clone();

			res.myAddAll = myAddAll;

			return res;
		}

		public override void serialize(JsonSerializer serializer) {
			base.serialize(serializer);
			if (myAddAll) {
				serializer.add("addAll", myAddAll);
			}
		}

		public override void unSerialize(JsonSerializer serializer) {
			myAddAll = serializer.getBool("addAll", false);
			base.unSerialize(serializer);
		}

		public override bool execute(Manuscript script, float deltaTime) {
			VarExpression getObjectVarExpression = script.getVar(myVar1);

			if (myAddAll) {
				var wholeList = getObjectVarExpression.getValueAsObject() as List<Entity>;
				if (wholeList != null) {
					for (int i = 0; i < wholeList.Count; i++) {
						TutorialManager.addObject(wholeList[i], true);
					}
					return true;
				}
			} else {
				var entity = getObjectVarExpression.getValueAsObject() as Entity;
				if (entity != null) {
					TutorialManager.addObject(entity, true);
					return true;
				}
			}

			// Reached when addAll finds no list or a single Entity cast fails. A matching
			// BaseObject is added; anything else is skipped silently.
			var baseObj = getObjectVarExpression.getValueAsObject() as BaseObject;
			if (baseObj != null) {
				TutorialManager.addObject(baseObj, true);
			}

			return true;
		}
	}
}
