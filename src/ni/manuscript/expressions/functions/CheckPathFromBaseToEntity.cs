/*
 * Waits until some entity with a given role, treated as a worker base, has a passable path to one
 * of the target entities. The targets come from a script variable holding either a List<Entity> or
 * a single Entity. On success the reachable target is written to the result variable and the
 * command finishes. Otherwise it accumulates time and, on timeout, jumps to the label named by the
 * goto variable or simply finishes. clear resets the time on every exit.
 */
using System.Collections.Generic;
using AppGlobals;
using Events;
using ni.serialization;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using ni.game.logic.workqueue;
using ni.algo.graph;
using ni.game.spots;

namespace ni.manuscript.expressions.functions {
    public class CheckPathFromBaseToEntity : BinaryFunctionExpression {
        private string myGoto;				
        private string myTimeout;			// таймаут (строка, из результатов которой получается timeout)
        /// <summary>
        /// Role used to fetch the base entities from the global descriptors.
        /// </summary>
        private Str myWorkerBase;
        /// <summary>
        /// Same parsing as the timeout string: empty gives 0, "-1" gives float.MaxValue, otherwise
        /// milliseconds divided by 1000.
        /// </summary>
        private float myTimeoutFloat;
                
        private float myCurrentTimeout;			// какой таймаут используется сейчас

        #region CONSTRUCT
        public CheckPathFromBaseToEntity() : base("checkPathFromBaseToEntity") { }

        public override IManuscriptExpression create() {
            return new CheckPathFromBaseToEntity();
        }

        public override IManuscriptExpression clone() {
            var res = (CheckPathFromBaseToEntity) base.clone();
            res.myGoto = myGoto;
            res.myTimeout = myTimeout;
            res.myWorkerBase = myWorkerBase;
            res.myTimeoutFloat = myTimeoutFloat;

            return res;
        }

        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);
            if (!string.IsNullOrEmpty(myGoto)) {
                serializer.add("goto", myGoto);
            }
            if (!Str.isNullOrEmpty(myWorkerBase)) {
                serializer.add("workerBase", myWorkerBase);
            }

            if (!string.IsNullOrEmpty(myTimeout)) {
                serializer.add("timeout", myTimeout);
            }
        }

        public override void unSerialize(JsonSerializer serializer) {
            myGoto = serializer.getString("goto", string.Empty);
            myWorkerBase = serializer.getStr("workerBase", Str.Empty);
            myTimeout = serializer.getString("timeout", string.Empty);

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

            VarExpression setObjectVarExpression = script.getVar(myResultVarName);

            List<Entity> entities = new List<Entity>();
            // A list in the variable is used as the same list object; a single Entity ends up in a
            // new one-element list.
            if (getObjectVarExpression.getValueAsObject() is List<Entity>) {
                entities = getObjectVarExpression.getValueAsObject() as List<Entity>;
            }
            
            if (entities != null && getObjectVarExpression.getValueAsObject() is Entity) {
                entities.Add(getObjectVarExpression.getValueAsObject() as Entity);
            }
            
            // An empty list or an unreachable set falls through to the timeout logic; if the
            // variable holds a list cast result of null, the path check is skipped entirely.
            if (entities != null &&
                entities.Count > 0 &&
                checkPathFromBaseToEntity(entities, setObjectVarExpression)) {
                clear();
                return true;
            }

            myCurrentTimeout += deltaTime;
            // With an empty timeout string the limit is 0, so the first failed check already ends
            // the command.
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
        /// Bases form the outer loop and targets the inner one, so the match reported is the first
        /// target reachable from the earliest base that reaches any. Both findPath flags are false,
        /// and a path must also pass isPathPassable. No bases, or no passable pair, gives false and
        /// leaves the result variable untouched.
        /// </summary>
        private bool checkPathFromBaseToEntity(List<Entity> entities, VarExpression resultedEntity) {
            List<Node<SpotNode>> path = null;
            var verhbloodEntities = Globals.Descriptors.getEntitiesWithRole(myWorkerBase);
            
            for (int i = 0; i < verhbloodEntities.Count; i++) {
                for (int j = 0; j < entities.Count; j++) {
                    path = WorkerBaseFeature.findPath(verhbloodEntities[i], entities[j], false, false);
                    
                    if (path != null && WorkerBaseFeature.isPathPassable(path)) {
                        resultedEntity.setObjectValue(entities[j]);
                        return true;
                    }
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
