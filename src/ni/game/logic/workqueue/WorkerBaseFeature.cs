/*
 * Gives each worker role a home base and walks workers from it to the entities they must work on.
 * bind registers the feature under its role with UnitWorkQueue. For self-based workers, bind also
 * turns the entity itself into a parked worker and builds a separate base entity at its spot.
 * findPathTo resolves a role and base for a target and calls findPath, which runs a wave search
 * over the level's spot graph and appends a terminator node at the target or at a free interaction
 * dot. showImpassablePath flashes such a route and its blockers when it can't be walked, and
 * processWorkRequest loads a route into the worker's PathFollower with atPlace as the arrival
 * test.
 */
namespace ni.game.logic.workqueue {
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using ni.algo.graph;
	using ni.ai.b3;
	using ni.animation.mesh;
	using ni.events;
	using ni.game.based;
	using ni.game.gameresources;
	using ni.game.gameresources.events;
	using ni.game.logic.actions;
	using ni.game.logic.features;
	using ni.game.spots;
	using ni.game.tutorial;
	using ni.serialization;
	using ni.game.units;
	using ni.utils;
	using ni.utils.draw;
	using ni.utils.str;
	using AppGlobals;
	using App.Collections;
	using App.Data;
	using AnimationEditor;
	using EditorFactories;
	using Events;

	public class WorkerBaseFeature : FeatureBase {
		/// <summary>
		/// Blackboard key set true in bind to mark a self-based worker as parked at start.
		/// </summary>
		static readonly Str str_worker_parked							= Str.create( "worker.parked" );
		/// <summary>
		/// Pending job that clears the current route display; it is static, so at most one route
		/// display exists at a time.
		/// </summary>
		static Job myShowImpassablePath									= null;
        /// <summary>
        /// Staggered jobs that spawn the waypoint markers; destroyImpossiblePath cancels any that
        /// haven't run yet.
        /// </summary>
        static List<Job> myCreateImpassablePath							= new List<Job>();
        /// <summary>
        /// Waypoint marker entities currently on screen.
        /// </summary>
        static List<Entity> myImpossiblePath							= new List<Entity>();
		/// <summary>
		/// Pulse tweens on the blockers of the last impassable route; they are stopped and
		/// destroyed when the next impassable route is shown.
		/// </summary>
		static List<IDisposableHandle> myBlockersTweens					= new List<IDisposableHandle>();
		/// <summary>
		/// When true, _createWayPoint paints markers red; it starts true when there is no worker
		/// base and latches true at the first blocked spot.
		/// </summary>
		static bool bRedFlagForShowImpassablePath						= false;
        /// <summary>
        /// Scratch lists reused by every findPath call; their contents hold only until the next
        /// call.
        /// </summary>
        static List<Dot> myDotsResult									= new List<Dot>();
        static UnorderedList<Vector3> myDotsPositionsResult				= new UnorderedList<Vector3>( 8 );
        static InteractionDotsYComparer myInteractionDotsYComparer		= new InteractionDotsYComparer();

		public string myDot;
		/// <summary>
		/// For self-based workers, bind replaces this with the separately created base entity;
		/// otherwise it is the bound entity itself. findPathTo starts routes from its pivot dot.
		/// </summary>
		public App.Caching.Entity myWorkerBaseEntity;
		public bool mySelfBased;
		public bool myInvisibleAtBase;

		/// <summary>
		/// Margin added on each side of the target's box in atPlace.
		/// </summary>
		private const float DIST = 0.08f;
		private static readonly Str str_wrongpoint = Str.create( "wrongpoint" );
		private static readonly Vector4 redRGBT = new Vector4( 1f, 0f, 0f, 0.75f );
		private static readonly Vector4 greenRGBT = new Vector4( 0f, 1f, 0f, 0.75f );
		private static readonly Str str_waypoint			  = Str.create( "waypoint" );

		public WorkerBaseFeature() {
		}

		//---------------------------------------------------------------------
		// GameLoader: feature	WorkerBase
		//---------------------------------------------------------------------
		public override void loadFromJson( JsonSerializer json ) {
			// Reads the feature's options from the descriptor JSON; each falls back to empty or
			// false when its key is absent.
			base.loadFromJson( json );
			myDot = json.getString( "dot", string.Empty );
			mySelfBased = json.getBool( "selfbased", false );
			myInvisibleAtBase = json.getBool( "invisibleAtBase", false );
		}

		////---------------------------------------------------------------------
		//// FeatureBase
		////---------------------------------------------------------------------
		public override void bind( Entity entity ) {
			base.bind( entity );

			// Every bound feature registers under its role, so findPathTo can look up bases by
			// role.
			UnitWorkQueue.registerWorkerRole( myRole, this );
			myWorkerBaseEntity = entity;
			// A self-based worker is its own base: it is counted as a worker, gets an idle brain
			// and is set up in place, and then a separate base entity is built at its position.
			if ( mySelfBased ) {
				UnitWorkQueue.incWorker( myRole, entity );
				UnitsManager.insertBrain( entity, AIEngine.getBTree( SystemStrings.str_idle ) );
				FeatureCallbackRegistry idc = entity.GetComponentById<FeatureCallbackRegistry>( FeatureCallbackRegistry.TypeId );
				Globals.Descriptors.getRoleTypeHandler( idc.descriptor.getRoleType() ).Invoke( entity, idc.descriptor.getRoleType() );

				TransformController tdcWorker = entity.GetComponentById<TransformController>( TransformController.TypeId );
				{
					// The pivot offset is both stored in Offset and added to the position; atPlace
					// subtracts Offset again to get the worker's position without it.
					Dot pivot = DotRegistry.FindFirstDot( entity, SystemStrings.str_pivot );
					if ( pivot != null ) {
						tdcWorker.Offset = pivot.myPosition;
						tdcWorker.SetPosition( tdcWorker.GetPosition() + pivot.myPosition );
					}
				}

				WorkBlackboard gsc = entity.GetComponentById<WorkBlackboard>( WorkBlackboard.BlackboardTypeId );
				gsc.values.SetValue( str_worker_parked, true );

				tdcWorker.ApplyTransform();

				// The facing sector follows the animator's current camera index, and that index,
				// the position and the sequence are saved to the blackboard as the initial state.
				DirectionSector wc = entity.GetComponentById<DirectionSector>( DirectionSector.TypeId );
				MeshAnimation macWorker = entity.GetComponentById<MeshAnimation>( MeshAnimation.TypeId );
				wc.SetSector( macWorker.Animator.getCameraIndex() );

				UnitWorkQueue.storeInitialCameraAndPosition( gsc, macWorker.Animator.getCameraIndex(), tdcWorker.GetPosition(), macWorker.Animator.getCurrentSequenceIndex() );

				// The base entity gets only a serializer reference, a dot registry, a
				// destroy-policy modifier and a transform on a new BaseObject added to the grid
				// layer.
				myWorkerBaseEntity = Globals.Text.CreateEntity();
				myWorkerBaseEntity.AddComponent( Globals.Text.CreateComponent<SerializerReference>() );
				myWorkerBaseEntity.AddComponent( Globals.Text.CreateComponent<DotRegistry>() );
				ConditionalModifier dc = myWorkerBaseEntity.AddAndGetComponent<ConditionalModifier>( Globals.Text.CreateComponent<ConditionalModifier>() );
				dc.Modifiers.Add( CommonSerializer._DestroyEntityPolicy );

				BaseObject meshAnimatorObject = BaseObject.createObject<BaseObject>();
				TransformController tdc = myWorkerBaseEntity.AddAndGetComponent<TransformController>( Globals.Text.CreateComponent<TransformController>() );
				tdc.BaseObject = meshAnimatorObject;
				meshAnimatorObject.name = "WORKERBASE: " + myRole;
				EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
            	levelObject.getGridLayer().addChild( meshAnimatorObject );
				// Only X and Y are copied here; Z comes from the worker's scene transform in the
				// job below.
				tdc.PositionX = tdcWorker.PositionX;
				tdc.PositionY = tdcWorker.PositionY;

				Globals.Text.AddEntity( myWorkerBaseEntity );
				// Zero-delay job on the secondary ticker: copies the worker's local z to the base
				// and then fires the registerWorkerRole event.
				Globals.SecondaryTicker.CreateJob( 0, ( ) => {
					tdc.PositionZ = tdcWorker.BaseObject._sys_transform.localPosition.z;
					Globals.Events.fireEvent<ActionEvent>( new ActionEvent( "registerWorkerRole" ) );
				}, "create worker base" );
			}
		}

		public override void unbind( Entity entity ) {
			base.unbind( entity );

			// Removes this base from its role, so findPathTo no longer picks it.
			UnitWorkQueue.unRegisterWorkerRole( myRole, this );

			myWorkerBaseEntity = null;
		}

		//---------------------------------------------------------------------
		// business logic
		//---------------------------------------------------------------------
		static void destroyImpossiblePath() {
			// Tears down the current route display: cancels the pending clear job and any waypoint
			// jobs that haven't run, then destroys the markers already spawned. Does nothing when
			// nothing is shown.
			if ( myShowImpassablePath != null ) {
				Globals.PrimaryTicker.CancelJob( myShowImpassablePath );
				myShowImpassablePath = null;
			}
			if ( myCreateImpassablePath.Count > 0 ) {
				for ( var i = 0; i < myCreateImpassablePath.Count; i++ ) {
					Job job = myCreateImpassablePath[i];
					Globals.PrimaryTicker.CancelJob( job );
				}
				myCreateImpassablePath.Clear();
			}

			for ( var i = 0; i < myImpossiblePath.Count; i++ ) {
				EntityUtils.destroyEntity( myImpossiblePath[i] );
			}
			myImpossiblePath.Clear();
		}

		/// <summary>
		/// Finds a route for work on itemToWorkOn. Without workerRole, the role is the actor of the
		/// item's queueForWork action, and null is returned if the item has no queue feature or no
		/// such action. The first registered base of that role is used. If there is none,
		/// workerBaseFeature stays null and the route starts from the first entity that has one of
		/// the descriptor's base roles, trying the roles in order.
		/// </summary>
		public static List<Node<SpotNode>> findPathTo( App.Caching.Entity itemToWorkOn, out WorkerBaseFeature workerBaseFeature, Str workerRole = null ) {
			workerBaseFeature = null;
			if ( workerRole == null ) {
				FeatureBase fbQueue = EntityUtils.getQueueForWorkFeature( itemToWorkOn );
				if ( fbQueue == null ) {
					// no QFW - no place where to go
					return null;
				}
				var queueForWork = fbQueue.getActionByType( SystemStrings.str_queueForWork ) as QueueForWorkAction;

				if ( queueForWork == null ) {
					return null;
				}
				workerRole = queueForWork.myActor;
			}
			List<Node<SpotNode>> path = null;

			var worker = UnitWorkQueue.getWorkerBases( workerRole );
			if ( worker != null && worker.Count > 0 ) {
				workerBaseFeature = worker[0];
				path = findPath( workerBaseFeature.myWorkerBaseEntity, itemToWorkOn, false, true );
			} else {
				GameObjectDescriptor gd = Globals.Descriptors.getDescriptor( workerRole );
				if ( gd != null && gd.getBaseRole() != null ) {
					foreach (	var roleBase in gd.getBaseRole() ) {
						var basesWithFactoryRole = Globals.Descriptors.getEntitiesWithRole( roleBase );
						if ( basesWithFactoryRole.Count > 0 ) {
							path = findPath( basesWithFactoryRole[0], itemToWorkOn, false, true );
							break;
						}
					}
				}
			}
			return path;
		}

		/// <summary>
		/// Shows a route that can't be walked and returns true, or clears any shown route and
		/// returns false. A route counts as unwalkable when there is no worker base or
		/// isPathPassable rejects it; a null path is unwalkable too.
		/// </summary>
		public static bool showImpassablePath( List<Node<SpotNode>> path, WorkerBaseFeature workerBaseFeature ) {
			List<Entity> blockers = null;
			if ( workerBaseFeature == null || !isPathPassable( path, out blockers ) ) {
				destroyImpossiblePath();

				// Stops and destroys the blocker pulses left from the previous display before new
				// ones start.
				for ( int i = 0; i < myBlockersTweens.Count; i++ ) {
					IDisposableHandle tween = myBlockersTweens[i];
					tween.Stop( false );
					tween.destroy( false );
				}
				myBlockersTweens.Clear();

				if ( blockers != null ) {
					for ( var i = 0; i < blockers.Count; i++ ) {
						Entity entity = blockers[i];
						// Reuses the pulse tween stored on the blocker under
						// PulseScaleForBlockerKey and creates and stores one only the first time,
						// so each blocker keeps a single pulse tween.
						IDisposableHandle tween = EntityUtils.getTweenFromTweenComponent( entity, TweenFactory.PulseScaleForBlockerKey );
						if ( tween == null ) {
							tween = TweenFactory.CreateEntityScaleOnlyTween( entity, true );
							EntityUtils.addTweenToTweenComponent( entity, TweenFactory.PulseScaleForBlockerKey, tween, false );
						}

						tween.Play(true);
						EditorFactories.TweenManager.AddTween( tween );

						myBlockersTweens.Add( tween );
					}
				}

				// With no worker base every marker is red; otherwise markers turn red from the
				// first blocked spot onward.
				bRedFlagForShowImpassablePath = workerBaseFeature == null;

				// One marker per node, each spawned by its own job with a delay of 5 per index.
				for ( var i = 0; path != null && i < path.Count; i++ ) {
					createWayPoint( path, i );
				}

				// After a delay of 2000 on the primary ticker the whole display is removed; a new
				// display cancels this job first.
				myShowImpassablePath = Globals.PrimaryTicker.CreateJob( 2000, ( ) => {
					myShowImpassablePath = null;
					destroyImpossiblePath();
				}, "destroy path" );

				return true;
			} else {
				destroyImpossiblePath();
				return false;
			}
		}

		/// <summary>
		/// Returns the index of the dot nearest to point, measured in X and Y only, with its
		/// squared distance. An empty list gives -1 and float.MaxValue, and ties keep the lower
		/// index.
		/// </summary>
		private static int getNearestDot( UnorderedList<Vector3> interactionDots, Vector3 point, out float minSqrMagnitude ) {
			int nearestDot = -1;
			minSqrMagnitude = Single.MaxValue;

			for ( int i = 0; i < interactionDots.Count(); i++ ) {
				Vector2 vector2 = new Vector2( point.x - interactionDots.Get( i ).x, point.y - interactionDots.Get( i ).y );
				if ( vector2.sqrMagnitude < minSqrMagnitude ) {
					minSqrMagnitude = vector2.sqrMagnitude;
					nearestDot = i;
				}
			}
			return nearestDot;
		}

		/// <summary>
		/// Trims path at the first node whose next segment is longer than that node's distance to
		/// its nearest interaction dot, keeping nodes 0..i, and returns that dot's index. Example:
		/// node at (0,0), next node at (1,0), dot at (0.5,0): 1 &gt; 0.25, so every node after the
		/// first is removed and the dot is returned. If no segment qualifies, the path is kept and
		/// the dot nearest its last node is returned. Both lengths are squared and use X and Y
		/// only.
		/// </summary>
		private static int cutPathToInteractionDots( List<Node<SpotNode>> path, UnorderedList<Vector3> interactionDots ) {
			float minSqrMagnitude;
			for ( int i = 0; i < path.Count - 1; i++ ) {
				Node<SpotNode> node1 = path[i];
				Node<SpotNode> node2 = path[i + 1];
				Vector2 vector2_1 = node1.getValue().myPosition;
				Vector3 point = vector2_1;
				Vector2 vector2_2 = node2.getValue().myPosition;
				Vector2 vector2_3 = vector2_2 - vector2_1;
				int nearestDot = getNearestDot( interactionDots, point, out minSqrMagnitude );
				if ( vector2_3.sqrMagnitude > minSqrMagnitude ) {
					// Removes from the end back to i+1 so that the indices still to be removed
					// stay valid.
					for ( int j = path.Count - 1; j > i; j-- ) {
						path.RemoveAt( j );
					}
					return nearestDot;
				}
			}
			Node<SpotNode> node = path[path.Count - 1];
			Vector3 position = node.getValue().myPosition;
			return getNearestDot( interactionDots, position, out minSqrMagnitude );
		}

		/// <summary>
		/// Routes from an entity (its pivot dot when isBase, else its transform position) to the
		/// spot nearest the target's blocker dot, falling back to its pivot dot and then its
		/// transform position. Returns null if the target has no transform or the graph has fewer
		/// than 2 nodes. A found route gets one extra terminator node at the destination. With
		/// useInteractDots, that destination is the target's free interaction dot nearest the
		/// route, and the dot is then marked as taken.
		/// </summary>
		public static List<Node<SpotNode>> findPath( App.Caching.Entity from, App.Caching.Entity to, bool useInteractDots = false, bool isBase = false ) {
			EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
			Vector3 fromPosition;
			if ( isBase ) {
				fromPosition = DotRegistry.GetDotPosition( from, SystemStrings.str_pivot );
			} else {	
				fromPosition = from.GetComponentById<TransformController>( TransformController.TypeId ).GetPosition();
			}
			
			Spot nearestSpotFrom = levelObject.findNearestSpot( fromPosition );
			Dot offsetDot = DotRegistry.FindFirstDot( to, SystemStrings.str_blocker );
			if ( offsetDot == null ) {
				offsetDot = DotRegistry.FindFirstDot( to, SystemStrings.str_pivot );
			}
			TransformController tdc = to.GetComponentById<TransformController>( TransformController.TypeId );
			if ( tdc == null ) {
				return null;
			}
			Vector3 destinationPos;
			Spot findNearestSpotTo;
			if ( offsetDot != null ) {
				destinationPos = DotRegistry.ComputeDotPosition( to, offsetDot, tdc, false );
				findNearestSpotTo = levelObject.findNearestSpot( destinationPos );
			} else {
				destinationPos = tdc.GetPosition();
				findNearestSpotTo = levelObject.findNearestSpot( destinationPos );
			}
			Graph<SpotNode> spotGraph = levelObject.getSpotGraph();
			// Clears search state left on the level's graph by earlier searches.
			spotGraph.clearNodeStates();
			if ( spotGraph.getNodesCount() < 2 ) {
				return null;
			}
			// Blocked spots cost 10000 instead of 1, so routes pass through blockers only when
			// nothing else connects; such routes are what showImpassablePath highlights.
			var path = WaveSearch<SpotNode>.findPath( spotGraph.getNode( nearestSpotFrom.mySpotData ), spotGraph.getNode( findNearestSpotTo.mySpotData ), ( SpotNode spot ) => {
				return spot.isBlocked() ? 10000 : 1;
			} );
			if ( path != null ) {
				bool useInteractionDots = false;
				if ( useInteractDots ) {
					myDotsResult.Clear();
					DotRegistry uid = to.GetComponentById<DotRegistry>( DotRegistry.TypeId );
					DotRegistry.LoadDotsIntoList( to, SystemStrings.str_interaction, myDotsResult );
					// Dots are sorted by ascending Y and then given Z = index * 0.0001, so a lower
					// dot gets a smaller Z. Example: three dots get Z 0, 0.0001 and 0.0002 from
					// lowest to highest.
					myDotsResult.Sort( myInteractionDotsYComparer );

					for ( int i = myDotsResult.Count - 1; i >= 0; i-- ) {
						Dot dot = myDotsResult[i];
						Vector3 offset = dot.myPosition;
						dot.myPosition = new Vector3( offset.x, offset.y, i * 0.0001f );
					}

					// Dots whose ids are already recorded in the target's DotRegistry were claimed
					// by an earlier findPath call and are dropped; if none remain, the route ends
					// at the plain destination instead.
					for ( int i = myDotsResult.Count - 1; i >= 0; i-- ) {
						Dot dot = myDotsResult[i];
						if ( uid.ContainsId( dot.myId ) ) {
							myDotsResult.RemoveAt( i );
						}
					}

					if (myDotsResult.Count > 0) {
						myDotsPositionsResult.Clear();
						for ( int i = 0;i < myDotsResult.Count;i++ ) {	
							myDotsPositionsResult.Add( DotRegistry.ComputeDotPosition( to, myDotsResult[i], tdc, false ) );
						}

						int dotIndex = cutPathToInteractionDots( path, myDotsPositionsResult );
						// Records the chosen dot's id so that later calls skip it.
						uid.AddId( myDotsResult[dotIndex].myId );

						destinationPos = myDotsPositionsResult.Get( dotIndex );
						useInteractionDots = true;
					}
				}
				// The terminator carries no entity. Without an interaction dot it takes the
				// destination's X and Y, with a Z 0.0001 more than the last spot's Z.
				Node<SpotNode> node = path[path.Count - 1];
				SpotNode spotNode = new SpotNode( null, true );
				if ( useInteractionDots ) {
					spotNode.myPosition = destinationPos;
				} else {
					spotNode.myPosition = new Vector3( destinationPos.x, destinationPos.y, node.getValue().myPosition.z + 0.0001f );
				}
				path.Add( new Node<SpotNode>( spotNode ) );
			}
			return path;
		}

		/// <summary>
		/// Schedules a marker for node index with a delay of 5*index, so markers appear one after
		/// another along the route; the job is kept so it can be cancelled.
		/// </summary>
		private static void createWayPoint( List<Node<SpotNode>> path, int index ) {
			Job job = Globals.PrimaryTicker.CreateJob( 5*index, ( ) => {
				_createWayPoint( path, index );
			}, "show waypoints" );
			myCreateImpassablePath.Add( job );
		}

		private static void _createWayPoint( List<Node<SpotNode>> path, int index ) {
			Entity wayPoint = new MeshAnimatorSerializer( str_wrongpoint, SystemStrings.str_idle0 ).createEntity( null );
			MeshAnimation macWayPoint = wayPoint.GetComponentById<MeshAnimation>( MeshAnimation.TypeId );
			MeshAnimator maWayPoint = macWayPoint.Animator;
			Vector3 position = path[index].getValue().myPosition;
			// Once a blocked node is reached the flag stays set, so markers spawned after it are
			// red as well.
			if ( bRedFlagForShowImpassablePath || path[index].getValue().isBlocked() ) {
				maWayPoint.RendererHolder.setRGBT( redRGBT );
				bRedFlagForShowImpassablePath = true;
			} else {
				maWayPoint.RendererHolder.setRGBT( greenRGBT );
			}
			myImpossiblePath.Add( wayPoint );
			EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
			levelObject.getGridLayer().addChild( maWayPoint, position );

			// Value passed to the scale-fade tween. Routes of up to 5 nodes use 1. Longer routes
			// use 0.4 for the first 60% of nodes and then rise by 0.6/count per node. Example with
			// 10 nodes: baseZeroIndex is 6 and count is 4, so indices 0-6 get 0.4, 7 gets 0.55, 8
			// gets 0.7 and 9 gets 0.85.
			float point8T = 1f;
			if ( path.Count > 5 ) {
				int baseZeroIndex = ( int )( path.Count * 0.6f );
				if ( baseZeroIndex > index ) {
					point8T = 1f - 0.6f;
				} else {
					int count = path.Count - baseZeroIndex;
					point8T = ( ( 1f - 0.4f ) / count ) * ( index - baseZeroIndex ) + 0.4f;
				}
			}
			Events.TweenManager wayPointAnimTagComp = wayPoint.GetComponentById<Events.TweenManager>( Events.TweenManager.TypeId );
			// The tween is made only if the marker entity has a tween manager component, and it is
			// stored there under the waypoint key.
			if ( wayPointAnimTagComp != null ) {
				var tween = TweenFactory.CreateEntityScaleFadeTween( wayPoint, 0.2f, point8T, true, true );
				if ( tween != null ) {
					EditorFactories.TweenManager.AddTween( tween );
					wayPointAnimTagComp.AddTween( str_waypoint, tween );
				}
			}
		}
		
		/// <summary>
		/// A route is passable with no blocked node, or with exactly one blocked node that is the
		/// last real node: either the final node or the one before a terminator. Two or more
		/// blocked nodes, or a null route, make it impassable. blockers receives the first blocked
		/// node's own blocker list, not a copy.
		/// </summary>
		public static bool isPathPassable( List<Node<SpotNode>> path, out List<Entity> blockers ) {
			blockers = null;
			if ( path == null ) {
				return false;
			}
			int blockersCount = 0;
			for ( int i = 0; i < path.Count; i++ ) {
				Node<SpotNode> node = path[i];
				if ( node.getValue().isBlocked() ) {
					if ( blockers == null ) {
						blockers = node.getValue().getBlockers();
					}
					blockersCount++;
					if ( blockersCount > 1 ) {
						return false;
					}
				}
			}
			if ( blockersCount == 1 ) {
				SpotNode spotNode = path[path.Count - 1].getValue();
				if ( spotNode.isTerminator() ) {
					SpotNode prevSpot = path[path.Count - 2].getValue();
					bool blocked = prevSpot.isBlocked();
					if ( blocked && blockers == null ) {
						blockers = prevSpot.getBlockers();
					}
					return blocked;
				}
				return spotNode.isBlocked();
			}
			return true;
		}

		/// <summary>
		/// Same test, for callers that don't need the blockers.
		/// </summary>
		public static bool isPathPassable( List<Node<SpotNode>> path ) {
			List<Entity> blockers = null;
			return isPathPassable( path, out blockers );
		}

		/// <summary>
		/// Sends worker along path to evt's entity. It switches the worker to the runToWork tree
		/// and plays the action's run sequence or run0. It then loads the route into the worker's
		/// PathFollower with atPlace as the arrival test and records the request and this base in
		/// its WorkQueueFeature. Always returns true.
		/// </summary>
		public bool processWorkRequest( AddEntityToQueueEvent evt, List<Node<SpotNode>> path, App.Caching.Entity worker ) {
			NodeBlackboardHolder rtwc = worker.GetComponentById<NodeBlackboardHolder>( NodeBlackboardHolder.BlackboardTypeIdValue );
			rtwc.blackboard.setRootTask( AIEngine.getBTree( SystemStrings.str_runToWork ) );

			MeshAnimation mac = worker.GetComponentById<MeshAnimation>( MeshAnimation.TypeId );
			MeshAnimator ma = mac.Animator;

			if ( Str.isNullOrEmpty( evt.myQueueForWorkAction.myActorRunSequence ) ) {
				ma.setSequence( SystemStrings.str_run0, false );
			} else {
				ma.setSequence( evt.myQueueForWorkAction.myActorRunSequence, false );
			}

			PathFollower gtfc = worker.GetComponentById<PathFollower>( PathFollower.TypeId );
			gtfc.Reset();
			gtfc.IsFollowing = true;

			MeshAnimation macWorker = worker.GetComponentById<MeshAnimation>( MeshAnimation.TypeId );
			macWorker.Animator.setActive( true );

			// PathFollower calls this to decide whether the worker has arrived.
			gtfc.Target = ( ) => {
				return atPlace( worker, gtfc, evt.myEntity );
			};


			// Waypoints are added in order. CurrentNode ends up as the last node that has a spot
			// entity, so the terminator at the end never becomes it.
			for ( var i = 0; i < path.Count; i++ ) {
				Node<SpotNode> node = path[i];
				gtfc.Waypoints.Add( node.getValue().myPosition );
				if ( node.getValue().myEntity != null ) {
					gtfc.CurrentNode = node.getValue();
				}
			}

			WorkQueueFeature uar = worker.GetComponentById<WorkQueueFeature>( WorkQueueFeature.TypeId );
			uar.AddEntityEvent = evt;
			uar.Worker = this;
			uar.IsQueued = false;
			uar.Queue = evt.myEntity.GetComponentById<FeatureCallbackRegistry>( FeatureCallbackRegistry.TypeId );

			rtwc.blackboard.setBoolVar( SystemStrings.str_IsRunningToWork, true );

			Globals.Events.fireEvent<WorkerRunningToEntity>( new WorkerRunningToEntity( evt ) );

			return true;
		}

		/// <summary>
		/// When set, atPlace draws the box it tests; off by default.
		/// </summary>
		static bool USE_GIZMO = false;
		/// <summary>
		/// For a target whose descriptor has no workerBase feature, returns true with the pivot
		/// position and an empty box; otherwise returns false with zeros.
		/// </summary>
		private bool getTargetForUnitWithoutBase( App.Caching.Entity target, out Vector2 targetPosition, out Bounds boundsTarget ) { 
			var idc = target.GetComponentById<FeatureCallbackRegistry>( FeatureCallbackRegistry.TypeId );
			var workerBase = (idc.descriptor.getFeature( SystemStrings.str_workerBase ) as WorkerBaseFeature);
			if (workerBase == null) {
				targetPosition = DotRegistry.GetDotPosition( target, SystemStrings.str_pivot );
				boundsTarget = new Bounds();
				return true;
			}
			targetPosition = Vector2.zero;
			boundsTarget = new Bounds();
			return false;
		}

		/// <summary>
		/// Arrival test for the PathFollower. Returns false while the target is dead, while more
		/// than 7 waypoints remain, or when the target has interaction dots. Otherwise, if the
		/// target's mesh has bounds parts, a ray along +Z from the worker's position decides
		/// through the hit part's alpha test. Without bounds parts, the worker must be inside the
		/// target's box grown by DIST on each side.
		/// </summary>
		private bool atPlace( App.Caching.Entity worker, PathFollower pfcWorker, App.Caching.Entity target ) {
			if ( !target.isAlive() ) {
				return false;
			}
			if ( worker == null ) {
				throw new ModuleConfigException( "worker cannot be null" );
			}
			if ( pfcWorker == null ) {
				throw new ModuleConfigException( "pfcWorker cannot be null" );
			}
			if ( target == null ) {
				throw new ModuleConfigException( "target cannot be null" );
			}
			// Example: 20 waypoints with NodeIndex 12 leave 8, so the test stops here; at
			// NodeIndex 13 it goes on.
			if ( pfcWorker.Waypoints.Count - pfcWorker.NodeIndex > 7 ) {
				return false;
			}
			if ( DotRegistry.FindFirstDot( target, SystemStrings.str_interaction ) != null ) {
				return false;
			}
			TransformController tdcWorker = worker.GetComponentById<TransformController>( TransformController.TypeId );
			if ( tdcWorker == null ) {
				throw new ModuleStateException( "tdcWorker cannot be null" );
			}
			// Pivot position minus the offset that bind added for self-based workers.
			Vector2 workerPosition2 = DotRegistry.GetDotPosition( worker, SystemStrings.str_pivot ) - tdcWorker.Offset;

			MeshAnimation macTarget = target.GetComponentById<MeshAnimation>( MeshAnimation.TypeId );
			if ( macTarget == null ) {
				throw new ModuleStateException( "macTarget cannot be null" );
			}
			MeshAnimator maTarget = macTarget.Animator;
			if ( maTarget == null ) {
				throw new ModuleStateException( "maTarget cannot be null" );
			}

			Vector3 origPosition = new Vector3(workerPosition2.x, workerPosition2.y, 0);
			// All hits along +Z from the worker's X and Y at Z 0, in no set order.
			RaycastHit[] allHits = Physics.RaycastAll( origPosition, DIRECTION, Mathf.Infinity);
			bool hasBounds = false;

			List<SequencePart> parts = maTarget.getParts();
            for ( int i = 0; i < parts.Count; i++ ) {
                MeshAnimator part = parts[i].mySequencePart;
                // The first bounds part that has a hit on its own collider returns that hit's
                // alpha test; a bounds part with no matching hit passes on to the next part.
                if ( part.PartType == PartTypeEnum.bounds ) {
					hasBounds = true;
					for ( int j = 0; j < allHits.Length; j++ ) {
						RaycastHit hit = allHits[j];
						if ( hit.collider != part.getCollider() ) {
							continue;
						}
						return part.testAlphaForHit( hit );
					}
                }
            }

			// Bounds parts exist but none was hit, so the worker is not on the target.
			if ( hasBounds ) {
				return false;
			}

			Vector2 targetPosition;
			Bounds boundsTarget;
			// A target with a pivot dot and no workerBase feature is judged by its pivot with an
			// empty box, so the worker must be within DIST of it. Otherwise the box comes from the
			// recalculated mesh bounds around the target's empty-named dot. Example: a pivot at
			// (1, 2) gives X 0.92..1.08 and Y 1.92..2.08.
			if ( !DotRegistry.HasDot( target, SystemStrings.str_pivot ) || !getTargetForUnitWithoutBase( target, out targetPosition, out boundsTarget ) ) {
				targetPosition = DotRegistry.GetDotPosition( target, Str.Empty ); // bounds are in center coordinate of target, but not in pivot.
            	boundsTarget = maTarget.recalculateBounds();
			}
			float minX = targetPosition.x + boundsTarget.min.x - DIST;
			float maxX = targetPosition.x + boundsTarget.max.x + DIST;

			float minY = targetPosition.y + boundsTarget.min.y - DIST;
			float maxY = targetPosition.y + boundsTarget.max.y + DIST;

			if ( USE_GIZMO ) {
				drawGizmos( minX, minY, maxY, maxX, workerPosition2 );
			}

			if ( ( workerPosition2.x >= minX && workerPosition2.x <= maxX )
				&& ( workerPosition2.y >= minY && workerPosition2.y <= maxY ) ) {
				return true;
			}
			return false;
		}

		static List<LineRenderer> _lineRenderers = new List<LineRenderer>();
		private static readonly Vector3 DIRECTION = new Vector3(0, 0, 1);

		/// <summary>
		/// Replaces the previous gizmo lines with a red outline of the box and a short yellow
		/// diagonal at the worker's position.
		/// </summary>
		private static void drawGizmos(float minX, float minY, float maxY, float maxX, Vector2 workerPosition2) {
			for ( int i = 0; i < _lineRenderers.Count; i++ ) {
				LineRenderer renderer = _lineRenderers[i];
				UnityEngine.Object.Destroy( renderer );
			}
			_lineRenderers.Clear();

			float width = 0.02f;
			Vector3 lb = new Vector3( minX, minY, 0f );
			Vector3 lt = new Vector3( minX, maxY, 0f );
			Vector3 rt = new Vector3( maxX, maxY, 0f );
			Vector3 rb = new Vector3( maxX, minY, 0f );
			var line = DrawUtils.createLine( lb, lt, width, width );
			line.material = new Material( Shader.Find( "Unlit/Color" ) );
			line.material.color = Color.red;
			_lineRenderers.Add( line );

			line = DrawUtils.createLine( lt, rt, width, width );
			line.material = new Material( Shader.Find( "Unlit/Color" ) );
			line.material.color = Color.red;
			_lineRenderers.Add( line );

			line = DrawUtils.createLine( rt, rb, width, width );
			line.material = new Material( Shader.Find( "Unlit/Color" ) );
			line.material.color = Color.red;
			_lineRenderers.Add( line );

			line = DrawUtils.createLine( rb, lb, width, width );
			line.material = new Material( Shader.Find( "Unlit/Color" ) );
			line.material.color = Color.red;
			_lineRenderers.Add( line );

			Vector3 lbpawn = new Vector3( workerPosition2.x - 0.01f, workerPosition2.y - 0.01f, 0f );
			Vector3 rtpawn = new Vector3( workerPosition2.x + 0.01f, workerPosition2.y + 0.01f, 0f );
			line = DrawUtils.createLine( lbpawn, rtpawn, 0.05f, 0.05f );
			line.material = new Material( Shader.Find( "Unlit/Color" ) );
			line.material.color = Color.yellow;
			_lineRenderers.Add( line ); 
		}
		
		/// <summary>
		/// Orders dots by ascending Y; equal Y compares as 0.
		/// </summary>
		private class InteractionDotsYComparer : IComparer<Dot> {
			public int Compare( Dot a, Dot b ) {
				if ( a.myPosition.y < b.myPosition.y ) {
					return -1;
				}
				if ( a.myPosition.y > b.myPosition.y ) {
					return 1;
				}
				return 0;
			}
		}

	}
}
