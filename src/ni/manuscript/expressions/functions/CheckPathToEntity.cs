/*
 * Waits until a target entity in a script variable can be reached by a worker path, with an
 * optional timeout and jump label. With "findAll" set, a List<Entity> is searched against all
 * entities of the target role. The first passable target is written back into the same variable.
 * Otherwise a single Entity is checked through its work-queue feature, found directly or inside
 * its features menu. Failure accumulates frame time until the timeout, then jumps to the label
 * named by the goto variable or finishes.
 */
using System.Collections.Generic;
using AppGlobals;
using App.Collections;
using App.Data;
using Events;
using ni.game.logic;
using ni.game.logic.actions;
using ni.serialization;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.algo.graph;
using ni.game.spots;

namespace ni.manuscript.expressions.functions {
	public class CheckPathToEntity : BinaryFunctionExpression {
		private string myGoto;
		private string myTimeout;
		/// <summary>
		/// Role whose entities serve as path starts in the findAll search.
		/// </summary>
		private Str myTargetRole;
		private bool myFindAll = false;
		private float myTimeoutFloat;

		private float myCurrentTimeout;

		#region CONSTRUCT
		public CheckPathToEntity() : base("checkPathToEntity") { }

		public override IManuscriptExpression create() {
			return new CheckPathToEntity();
		}

		public override IManuscriptExpression clone() {
			var res = (CheckPathToEntity) base.clone();
			res.myGoto = myGoto;
			res.myTimeout = myTimeout;
			res.myTargetRole = myTargetRole;
			res.myFindAll = myFindAll;
			res.myTimeoutFloat = myTimeoutFloat;

			return res;
		}

		public override void serialize(JsonSerializer serializer) {
			base.serialize(serializer);
			if (myFindAll) {
				serializer.add("findAll", myFindAll);
			}
			if (!string.IsNullOrEmpty(myGoto)) {
				serializer.add("goto", myGoto);
			}
			if (!Str.isNullOrEmpty(myTargetRole)) {
				serializer.add("targetRole", myTargetRole);
			}
			if (!string.IsNullOrEmpty(myTimeout)) {
				serializer.add("timeout", myTimeout);
			}
		}

		public override void unSerialize(JsonSerializer serializer) {
			myFindAll = serializer.getBool("findAll", false);
			myGoto = serializer.getString("goto", string.Empty);
			myTargetRole = serializer.getStr("targetRole", Str.Empty);
			myTimeout = serializer.getString("timeout", string.Empty);

			if (string.IsNullOrEmpty(myTimeout)) {
				myTimeoutFloat = 0;
			} else if (myTimeout == "-1") {
				myTimeoutFloat = float.MaxValue;
			} else {
				myTimeoutFloat = NIMathUtils.ParseToFloat(myTimeout) / 1000f;
			}

			base.unSerialize(serializer);
		}
		#endregion

		public override bool execute(Manuscript script, float deltaTime) {
			VarExpression getObjectVarExpression = script.getVar(myVar1);

			// A findAll miss does not end the call; it continues to the single-entity check and
			// then to the timeout.
			if (myFindAll) {
				var wholeList = getObjectVarExpression.getValueAsObject() as List<Entity>;
				if (wholeList != null && wholeList.Count > 0) {
					List<Node<SpotNode>> path = null;
					var verhbloodEntities = Globals.Descriptors.getEntitiesWithRole(myTargetRole);

					for (int i = 0; i < verhbloodEntities.Count; i++) {
						for (int j = 0; j < wholeList.Count; j++) {
							path = WorkerBaseFeature.findPath(verhbloodEntities[i], wholeList[j], false, false);

							if (path != null && WorkerBaseFeature.isPathPassable(path)) {
								// Replaces the list in the input variable with the found Entity,
								// so later commands reading myVar1 see one entity instead of the
								// list.
								getObjectVarExpression.setObjectValue(wholeList[j]);
								clear();
								return true;
							}
						}
					}
				}
			}

			App.Caching.Entity obj = getObjectVarExpression.getValueAsObject() as App.Caching.Entity;
			if (obj != null) {
				FeatureCallbackRegistry meshComponent = obj.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
				// An Entity without FeatureCallbackRegistry ends the command as finished rather
				// than waiting.
				if (meshComponent == null) {
					clear();
					return true;
				}

				FeatureBase queueForWorkFeature = EntityUtils.getQueueForWorkFeature(obj);

				if (queueForWorkFeature != null) {
					if (checkPathForQueueForWorkFeature(queueForWorkFeature, obj)) {
						clear();
						return true;
					}
				} else {
					// Fallback when the entity has no direct queue-for-work feature: scan the
					// features menu for the first item whose exact runtime type is
					// QueueForWorkFeature, so subclasses are not matched.
					FeaturesMenuFeature featureMenu = (FeaturesMenuFeature) meshComponent.descriptor
						.getFeature(SystemStrings.str_featuresMenu);
					if (featureMenu != null) {
						UnorderedList<FeatureBase> feturesInMenu = featureMenu.getFeaturesInMenu();
						QueueForWorkFeature queueForWorkFeatureInFeatureMenu = null;
						for (int i = 0; i < feturesInMenu.Count(); i++) {
							if (feturesInMenu.Get(i).GetType() == typeof(QueueForWorkFeature)) {
								queueForWorkFeatureInFeatureMenu = (QueueForWorkFeature) feturesInMenu.Get(i);
								break;
							}
						}

						if (queueForWorkFeatureInFeatureMenu != null &&
						    checkPathForQueueForWorkFeature(queueForWorkFeatureInFeatureMenu, obj)) {
							clear();
							return true;
						}
					}
				}
			}

			//Если не сработало - увеличивать таймаут до конца и переходить к указанному лейблу.

			myCurrentTimeout += deltaTime;
			// Empty timeout gives a limit of 0, and "-1" gives float.MaxValue; this parsing
			// happens in unSerialize.
			if (myCurrentTimeout >= myTimeoutFloat) {
				if (!string.IsNullOrEmpty(myGoto)) {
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
		/// Succeeds only when the feature has a queueForWork action and findPathTo, using that
		/// action's actor, yields a passable path. The base found through the out parameter is not
		/// used here.
		/// </summary>
		private static bool checkPathForQueueForWorkFeature(FeatureBase feature, App.Caching.Entity entity) {
			QueueForWorkAction myAction =
				feature.getActionByType(SystemStrings.str_queueForWork) as QueueForWorkAction;
			if (myAction != null) {
				WorkerBaseFeature verhblood;
				List<Node<SpotNode>> path = WorkerBaseFeature.findPathTo(entity, out verhblood,myAction.myActor);
				if (path != null && WorkerBaseFeature.isPathPassable(path)) {
					return true;
				}
			}

			return false;
		}

		public override void clear() {
			base.clear();
			myCurrentTimeout = 0;
		}
	}
}
