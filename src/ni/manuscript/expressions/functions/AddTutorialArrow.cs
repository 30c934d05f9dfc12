/*
 * Creates a tutorial arrow that points at an object held in a script variable. The arrow is placed
 * a fixed distance away along the line from the tutorial tooltip window toward the target. The
 * target may be an Entity, whose selector dot gives the point and whose animator becomes the
 * parent. It may also be a plain BaseObject, used directly. The arrow is registered with
 * TutorialManager, rotated toward the target and attached to the parent.
 */
using App.Caching;
using App.Data;
using App.Math;
using ni.ai.steering;
using ni.game.based;
using ni.game.tutorial;
using ni.serialization;
using ni.ui;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;

namespace ni.manuscript.expressions.functions {
    public class AddTutorialArrow : BinaryFunctionExpression {
        private string myPointObjectVarName;
        /// <summary>
        /// Distance in world units; JSON stores it multiplied by 100.
        /// </summary>
        private float myDistance;

        #region CONSTRUCT
        public AddTutorialArrow() : base("addTutorialArrow") { }
        public override IManuscriptExpression create() {
            return new AddTutorialArrow();
        }

        public override IManuscriptExpression clone() {
            var res = (AddTutorialArrow) base.clone();
            res.myPointObjectVarName = myPointObjectVarName;
            res.myDistance = myDistance;
            return res;
        }

        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);
            serializer.add("pointObject", myPointObjectVarName);
            // Example: 1.5 is written as "150", and unSerialize divides the parsed "150" back to
            // 1.5.
            serializer.add("distance", string.Empty + myDistance * 100);
        }

        public override void unSerialize(JsonSerializer serializer) {
            myDistance = NIMathUtils.ParseToFloat(serializer.getString("distance", string.Empty)) / 100;
            myPointObjectVarName = serializer.getString("pointObject", string.Empty);
            base.unSerialize(serializer);
        }
        #endregion

        public override bool execute(Manuscript script, float deltaTime) {
            var pointObject = script.getVar(myPointObjectVarName);

            // Стрелка не должна указывать на объект, по которому текстура объекта только мигает.
            var pointObjectEntity = pointObject.getValueAsObject() as Entity;
            // An Entity without MeshAnimation gets no arrow and the command finishes at once.
            if (pointObjectEntity != null && pointObjectEntity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId) == null) {
                return true;
            }
            
            var arrow = BaseObject.createObject<TutorialArrow>(null, true);
            TutorialManager.addArrow(arrow);
            BaseObject parent;
            Vector2 pos;

            if (pointObjectEntity == null) {
                // Non-Entity values are cast to BaseObject, and its transform position is the
                // target point.
                parent = (BaseObject) pointObject.getValueAsObject();
                pos = new Vector2(parent.transform.position.x, parent.transform.position.y);
            } else {
                var transformController = pointObjectEntity.GetComponentById<Events.TransformController>(Events.TransformController.TypeId);
                // Target point is the selector dot position minus the transform controller's
                // offset, flattened to 2D.
                pos = (Vector2) (DotRegistry.ComputeDotPosition(pointObjectEntity, DotRegistry.FindSelectorDot(pointObjectEntity), transformController, false) -
                                 new Vector3(transformController.Offset.x, transformController.Offset.y));
                
                parent = pointObjectEntity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId).Animator;
            }

            Vector2 windowPos;
            // The anchor is the tooltip window's width/2 right of and height/2 below its position;
            // without the window or its Multiline the arrow's own position is used.
            var mainTooltipWindowNode = BaseObject._findChildByNameDeep("TooltipMainWindow");
            if (mainTooltipWindowNode != null) {
                var multiline = mainTooltipWindowNode.GetComponent<Multiline>();
                if (multiline != null) {
                    windowPos = new Vector2(mainTooltipWindowNode.position.x + multiline.getWindowWidth() / 2,
                        mainTooltipWindowNode.transform.position.y - multiline.getWindowHeight() / 2);
                } else {
                    windowPos = new Vector2(arrow.transform.position.x, arrow.transform.position.y);
                }
            } else {
                windowPos = new Vector2(arrow.transform.position.x, arrow.transform.position.y);
            }

            // Direction is normalised and scaled to myDistance. Example: target (10,0), anchor
            // (0,0), distance 2 gives (2,0), so the arrow sits at (8,0) facing +x.
            var dirToBalloon = pos - windowPos;
            dirToBalloon = dirToBalloon / dirToBalloon.magnitude * myDistance;
            SteeringVelocityUtils.lookAtDirection(dirToBalloon, arrow.transform, 360f);
            var pos3 = (Vector3) (pos - dirToBalloon);

            // z is forced to -1 regardless of the target's depth.
            arrow.transform.position = TransformUtils.WithZ(pos3, -1f);

            arrow.setup(myDistance);
            
            // Attached with a default local offset; the position set above is assigned before this
            // call.
            parent.addChild(arrow, default(Vector3), false);

            return true;
        }
    }
}
