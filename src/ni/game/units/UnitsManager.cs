/*
 * Positions characters and sends them across the level's spot graph. insertBrain gives an entity
 * direction, path-following and blackboard components with a root behaviour task, and
 * setTaskToBrain swaps that task later. The two send methods search a path between the spots
 * nearest the start and the target dot, weighting blocked spots heavily. They then load the spot
 * positions plus the exact dot position into the PathFollower as waypoints and mark the
 * destination spot as the current node.
 */
using System.Collections.Generic;
using UnityEngine;
using ni.utils.str;
using ni.game.logic;
using ni.game.based;
using ni.game.spots;
using ni.algo.graph;
using ni.ai.b3;
using AppGlobals;
using App.Data;
using Events;

namespace ni.game.units
{
	public static class UnitsManager
	{
		public static void insertBrain(Events.Entity entity, ni.ai.b3.Node startBrainTask)
		{
			entity.AddAndGetComponent<DirectionSector>(Globals.Text.CreateComponent<DirectionSector>());
			entity.AddAndGetComponent<PathFollower>(Globals.Text.CreateComponent<PathFollower>());
			NodeBlackboardHolder brainComponent = entity.AddAndGetComponent<NodeBlackboardHolder>(Globals.Text.CreateComponent<NodeBlackboardHolder>());
			brainComponent.blackboard = new Blackboard(entity,null);
			brainComponent.blackboard.setRootTask(startBrainTask);
		}

		/// <summary>
		/// Needs insertBrain to have run first, since it reads the existing holder's blackboard.
		/// </summary>
		public static void setTaskToBrain(Events.Entity entity, ni.ai.b3.Node startBrainTask)
		{
			NodeBlackboardHolder brainComponent = entity.GetComponentById<NodeBlackboardHolder>(NodeBlackboardHolder.BlackboardTypeIdValue);
			brainComponent.blackboard.setRootTask(startBrainTask);
		}

		public static void placeEntityAtDot(App.Caching.Entity entity, Str dotName, App.Caching.Entity baseEntity, bool superposePivots = false, float offsetX = 0, float offsetY = 0, float offsetZ = 0)
		{
			TransformController positionComponent = entity.GetComponentById<TransformController>(TransformController.TypeId);
			// The entity's pivot dot, or its origin if it has none, lands on the base entity's
			// dot: dot (2,3,1) and pivot (0.5,1) give (1.5,2,0.995) with no offsets.
			Vector3 v = DotRegistry.GetDotPosition(baseEntity, dotName);
			Dot pivotDot = DotRegistry.FindFirstDot(entity, SystemStrings.str_pivot);
			Vector3 pivotPos = pivotDot == null ? Vector3.zero : pivotDot.myPosition;
			positionComponent.PositionX = v.x - pivotPos.x + offsetX;
			positionComponent.PositionY = v.y - pivotPos.y + offsetY;
			// Without superposePivots, z is lowered by 0.005 so the entity does not share the
			// base's depth exactly.
			if(superposePivots)
			{
				positionComponent.PositionZ = v.z + offsetZ;
			}
			else
			{
				positionComponent.PositionZ = v.z - 0.005f + offsetZ;
			}
		}

		public static void sendCharacterToBase(App.Caching.Entity character, App.Caching.Entity target, Str targetDot)
		{
			EELevelObject levelObject = (EELevelObject)LevelObject.getLevelObject();
			Vector3 pos = DotRegistry.GetDotPosition(target, targetDot);
			Spot nearestSpotTo = levelObject.findNearestSpot(pos);
			TransformController positionComponent = character.GetComponentById<TransformController>(TransformController.TypeId);
			PathFollower moveToComponent = character.GetComponentById<PathFollower>(PathFollower.TypeId);

			// Starts from the follower's recorded node, which each send method sets to its
			// destination spot.
			SpotNode nearestSpotFrom = moveToComponent.CurrentNode;

			Graph<SpotNode> graph = levelObject.getSpotGraph();
			graph.clearNodeStates();
			List<Node<SpotNode>> path = WaveSearch<SpotNode>.findPath(graph.getNode(nearestSpotFrom), graph.getNode(nearestSpotTo.mySpotData),
					delegate (SpotNode spot) {
						// Blocked spots cost 10000 against 1 for others, so paths avoid them
						// unless every open route costs more.
						if (spot.isBlocked())
						{
							return 10000;
						}
                        else
						{
							return 1;
						}
					});
			// Picks the path node nearest the character's actual position by squared distance and
			// searches again from there, so a character between nodes does not first walk back to
			// the node it left; with an empty path the start node is kept.
			float minDist = float.MaxValue;
			Node<SpotNode> potentialMoveToSpot = graph.getNode(nearestSpotFrom);
		    for (int i = 0; i < path.Count; ++i)
		    {
		        Node<SpotNode> pathSpot = path[i];
		        Vector2 spPos = pathSpot.getValue().myPosition;
                Vector2 chPos = positionComponent.GetPositionXY();
		        float dist = (spPos - chPos).sqrMagnitude;
		        if (dist < minDist)
		        {
		            potentialMoveToSpot = pathSpot;
		            minDist = dist;
		        }
		    }
            graph.clearNodeStates();
            path = WaveSearch<SpotNode>.findPath(potentialMoveToSpot, graph.getNode(nearestSpotTo.mySpotData),
                    delegate(SpotNode spot)
                    {
                        if (spot.isBlocked())
                        {
                            return 10000;
                        }
                        else
                        {
                            return 1;
                        }
                    });

			moveToComponent.Reset();
			moveToComponent.IsFollowing = true;
			for (int i = 0; i < path.Count; ++i)
			{
				Node<SpotNode> spot = path[i];
				moveToComponent.Waypoints.Add(spot.getValue().myPosition);
			}

			// The final waypoint is the exact dot position, after the nearest spot's position.
			moveToComponent.Waypoints.Add(pos);
			// CurrentNode is set to the destination up front, and the next send to base uses it as
			// its start.
			moveToComponent.CurrentNode = nearestSpotTo.mySpotData;

		}

		public static void sendCharacterToFollowTarget(App.Caching.Entity character, App.Caching.Entity target, Str targetDot)
		{
			EELevelObject levelObject = (EELevelObject)LevelObject.getLevelObject();
			Vector3 pos = DotRegistry.GetDotPosition(target, targetDot);

			Spot nearestSpotTo = levelObject.findNearestSpot(pos);

			TransformController positionComponent = character.GetComponentById<TransformController>(TransformController.TypeId);
			// Unlike sendCharacterToBase, the start is the spot nearest the character's current
			// position, with a single search and no refinement.
			Spot nearestSpotFrom = levelObject.findNearestSpot(positionComponent.GetPosition());

			Graph<SpotNode> graph = levelObject.getSpotGraph();
			graph.clearNodeStates();
			List<Node<SpotNode>> path = WaveSearch<SpotNode>.findPath(graph.getNode(nearestSpotFrom.mySpotData), graph.getNode(nearestSpotTo.mySpotData),
					delegate (SpotNode spot) {
						if (spot.isBlocked())
						{
							return 10000;
						}
                        else
						{
							return 1;
						}
					});

			PathFollower moveToComponent = character.GetComponentById<PathFollower>(PathFollower.TypeId);
			moveToComponent.Reset();
			moveToComponent.IsFollowing = true;
			for (int i = 0; i < path.Count; ++i)
			{
				Node<SpotNode> spot = path[i];
				moveToComponent.Waypoints.Add(spot.getValue().myPosition);
			}
			moveToComponent.Waypoints.Add(pos);
			moveToComponent.CurrentNode = nearestSpotTo.mySpotData;
		}
		
	}
}
