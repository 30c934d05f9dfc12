/*
 * Moves entities along their PathFollower waypoints in the x-y plane, one step per frame. update
 * walks a buffered copy of the group with PathFollower and TransformController. follow turns the
 * entity toward the current waypoint, moves it by speed times deltaTime and applies the transform.
 * Running out of waypoints or a true Target predicate stops following and fires Reached; unload
 * resets every follower.
 */
namespace App.Data
{
    using System.Collections.Generic;
    using App.Caching;
    using App.Collections;
    using App.Math;
    using AppGlobals;
    using UnityEngine;

    public class FollowingCursorSystem : BaseSystem
    {
        private IIndexedCollection<Entity> myEntities;
        private List<Entity> myBuffer = new List<Entity>();

        public override void initialize(TextRenderer world)
        {
            base.initialize(world);
            myEntities = world.GetGroup(world.AllOf(typeof(PathFollower), typeof(Events.TransformController)).GetMatcher());
        }

        protected override void update(float deltaTime)
        {
            myBuffer.Clear();
            myEntities.CopyTo(myBuffer);
            for (int i = 0; i < myBuffer.Count; i++)
            {
                this.follow(myBuffer[i], deltaTime);
            }
        }

        private void follow(Entity entity, float deltaTime)
        {
            PathFollower follower = entity.GetComponentById<PathFollower>(PathFollower.TypeId);
            if (!follower.IsFollowing)
            {
                return;
            }

            // This check runs before moving, so after the last waypoint is reached, Reached fires
            // on the next frame.
            if (follower.NodeIndex >= follower.Waypoints.Count || (follower.Target != null && follower.Target()))
            {
                follower.IsFollowing = false;
                follower.Reached?.Invoke();
                return;
            }

            Events.TransformController transform = entity.GetComponentById<Events.TransformController>(Events.TransformController.TypeId);
            Events.ValueProvider speedProvider = entity.GetComponentById<Events.ValueProvider>(Events.ValueProvider.TypeId);
            // Speed per second comes from the entity's ValueProvider when it has one, else from
            // AppConfig.CharacterSpeed; at 120 and a deltaTime of 1/60 the step is 2.
            float step = (speedProvider != null ? speedProvider.Getter() : AppConfig.CharacterSpeed()) * deltaTime;

            Vector3 position = transform.GetPosition();
            Vector3 waypoint = follower.Waypoints[follower.NodeIndex];
            Vector2 delta = new Vector2(waypoint.x - position.x, waypoint.y - position.y);
            float distance = delta.magnitude;

            DirectionSector sector = entity.GetComponentById<DirectionSector>(DirectionSector.TypeId);
            if (sector != null && distance > 0f)
            {
                sector.SetOrientationFromPoints(waypoint, position);
            }

            // Within one step the entity snaps onto the waypoint and moves on to the next index,
            // so it never overshoots. Otherwise it moves by step along the unit direction:
            // distance 5 and step 2 moves it 2 units. z is left unchanged.
            if (distance <= step)
            {
                transform.PositionX = waypoint.x;
                transform.PositionY = waypoint.y;
                follower.NodeIndex++;
            }
            else
            {
                transform.PositionX += delta.x / distance * step;
                transform.PositionY += delta.y / distance * step;
            }

            transform.ApplyTransform();
        }

        protected override void onUnload()
        {
            myBuffer.Clear();
            myEntities.CopyTo(myBuffer);
            for (int i = 0; i < myBuffer.Count; i++)
            {
                myBuffer[i].GetComponentById<PathFollower>(PathFollower.TypeId).Reset();
            }

            myBuffer.Clear();
        }
    }
}
