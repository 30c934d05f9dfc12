/*
 * Spawns decorative birds that fly across the screen at random intervals. setup stores the
 * animator, sequence, depth, timing, speed and scale range and creates a parent object; activate
 * then schedules a job on the secondary ticker that launches one bird and reschedules itself.
 * Birds are pooled: getBird reuses the first one whose animator is inactive, and the callback
 * stored on each bird's blackboard hides it and resets its path follower, which makes it reusable.
 * deactivate cancels the job, hides live birds and forgets the whole pool.
 */
using UnityEngine;
using ni.animation.mesh;
using ni.game.based;
using ni.game.logic;
using ni.utils.str;
using ni.utils.math;
using ni.serialization;
using ni.ai.b3;
using System.Collections.Generic;
using AppGlobals;
using App.Collections;
using App.Data;
using Events;

namespace ni.game.units
{
	public class BirdsHolder
	{
		public BirdsHolder()
		{
		}
		
		/// <summary>
		/// Must run before activate, since getBird parents new birds under the object created here.
		/// </summary>
		public void setup(Str birdAnimator, Str birdSequence, float zCoord, int minTimeAppearance, int maxTimeAppearance, float speed, float minScale, float maxScale)
		{
			myBirdAnimator = birdAnimator;
			myBirdSequence = birdSequence;
			myZ = zCoord;
			myMinTimeAppearance = minTimeAppearance;
			myMaxTimeAppearance = maxTimeAppearance;
			mySpeed = speed;
			myMinScale = minScale;
			myMaxScale = maxScale;
			
			myPark = BaseObject.createObject<BaseObject>();
			myPark.name = "BirdsHolder";
			Globals.RegisterObject(myPark);
			
		}
		
		public void deactivate()
		{
			if(myJob!=null)
			{
				Globals.SecondaryTicker.CancelJob(myJob);
				myJob = null;
			}
			for (int i = 0; i < myBirds.Count; ++i)
			{
				Entity bird = myBirds[i];
				if(bird.isAlive())
				{
					MeshAnimation mac = bird.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
					MeshAnimator ma = mac.Animator;
					ma.setActive(false);
				}
			}
			// Clearing the list means birds launched after a later activate are new entities; the
			// hidden ones are not reused.
			myBirds.Clear();
		}
		
		public void activate()
		{
			if(myJob!=null)
			{
				Globals.SecondaryTicker.CancelJob(myJob);
				myJob = null;
			}
			
			// The delay comes from randomNormal between the min and max appearance times; the
			// callback ends by calling activate again, which chains the next flight.
			myJob = Globals.SecondaryTicker.CreateJob(NIMathUtils.randomNormal(myMinTimeAppearance, myMaxTimeAppearance), () => 
			{                
				Entity bird = getBird();
				PathFollower moveToComponent = bird.GetComponentById<PathFollower>(PathFollower.TypeId);
				moveToComponent.Reset();
				moveToComponent.IsFollowing = true;
				// The destination is on side r and the start on the opposite side r+2 wrapped to
				// 0..3: r 3 sends the bird to the bottom edge from a start on the top edge (side
				// 1).
				int r = NIMathUtils.rndInt() % 4;
				moveToComponent.Waypoints.Add(getRandomPoint(r));
				r += 2;
				if (r > 3)
				{
				    r -= 4;
				}

				MeshAnimation mac = bird.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
				MeshAnimator ma = mac.Animator;
				ma.setActive(true);
				ma.setSequence(myBirdSequence);
				
				TransformController positionComponent = bird.GetComponentById<TransformController>(TransformController.TypeId);
				positionComponent.SetPosition(getRandomPoint(r));
				positionComponent.ApplyTransform();
				activate();
			}, "bird fly");			
		}
		
		private VoidCallback birdAtPlace(Entity character)
		{
			return () =>
				{
					MeshAnimation mac = character.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
					MeshAnimator ma = mac.Animator;
					ma.setActive(false);
					
					PathFollower moveToComponent = character.GetComponentById<PathFollower>(PathFollower.TypeId);
					moveToComponent.Reset();
				};
		}
		
		private Vector3 getRandomPoint(int r)
		{
			// Sides 0 and 2 are the edges at x -15 and 15 with a random y, sides 1 and 3 the edges
			// at y 8 and -8 with a random x; any other value gives the origin.
			switch (r)
			{
			    case 0:
				{
					return new Vector3(-MAX_X - MAX_OFFSET,  MAX_Y - NIMathUtils.rndFloat() * MAX_Y * 2, myZ);
				}

			    case 2:
				{
					return new Vector3(MAX_X + MAX_OFFSET,  MAX_Y - NIMathUtils.rndFloat() * MAX_Y * 2, myZ);
				}

			    case 1:
				{
					return new Vector3(MAX_X - NIMathUtils.rndFloat() * MAX_X * 2,  MAX_Y + MAX_OFFSET, myZ);
				}

			    case 3:
				{
					return new Vector3(MAX_X - NIMathUtils.rndFloat() * MAX_X * 2,  -MAX_Y - MAX_OFFSET, myZ);
				}
				default:
				{
					return Vector3.zero;
				}
			}
		}
		
		private Entity getBird()
		{
			Entity bird = null;
			for (int i = 0; i < myBirds.Count; ++i)
			{
				Entity b = myBirds[i];
				MeshAnimation mac = b.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
				MeshAnimator ma = mac.Animator;
				if (!ma.isActive())
				{
					bird = b;
					break;
				}
			}
			if(bird == null)
			{
							bird = new MeshAnimatorSerializer(myBirdAnimator, myBirdSequence).createEntity();
							myBirds.Add(bird);
						
							MeshAnimation mac = bird.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
							MeshAnimator ma = mac.Animator;
							// Scale is uniform, drawn between the min and max scale; the shadow is
							// hidden and the bird is parented under the holder object.
							float scl = (myMaxScale - myMinScale) * NIMathUtils.rndFloat() + myMinScale;
							ma.TransformDataComponent.SetScale(scl, scl);
							ma.getShadow().setActive(false);
							myPark.addChild(ma);
							
							ValueProvider speedComponent = bird.GetComponentById<ValueProvider>(ValueProvider.TypeId);
							if(speedComponent == null)
							{
								speedComponent = bird.AddAndGetComponent<ValueProvider>(Globals.Text.CreateComponent<ValueProvider>());
							}
							UnitsManager.insertBrain(bird, AIEngine.getBTree(SystemStrings.str_pathFollowing));
							// The getter reads mySpeed on each call, not a value captured at
							// creation.
							speedComponent.Getter = delegate 
											{ 
												return mySpeed;
											};
			}
			else
			{	
				// A reused bird already has a brain, so only its root task is reset to path
				// following.
				UnitsManager.setTaskToBrain(bird, AIEngine.getBTree(SystemStrings.str_pathFollowing));
			}

			WorkBlackboard blackboard = bird.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
			// Stored again on every launch, with a callback bound to this bird.
			blackboard.values.SetValue(Str.create("actionsAtPlace"), birdAtPlace(bird));
			return bird;
		}


		private const float MAX_X = 15f;
		private const float MAX_Y = 8f;
		private const float MAX_OFFSET = 0f;

		private Str myBirdAnimator;
		private Str myBirdSequence;
		private List<Entity> myBirds = new List<Entity>();
		private float myZ;
		private int myMinTimeAppearance;
		private int myMaxTimeAppearance;
		private float mySpeed;
		private float myMinScale;
		private float myMaxScale;
		private Job myJob = null;
		private BaseObject myPark;
	}
}
