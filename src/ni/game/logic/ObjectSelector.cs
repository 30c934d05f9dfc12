/*
 * Attaches an animated selector marker to game entities, keeps the marker's animation sequence in
 * step with whether the entity's work can be reached and done, and removes the marker again.
 * Selectors are grouped under a caller-chosen name. For each name the class tracks
 * owner-to-selector entity pairs and a recurring checker job, so different callers can select the
 * same entity independently. addObjectSelector builds and places the marker and starts the job; on
 * each run the job calls checkPathAndAction and calls removeObjectSelector once that returns null.
 * A separate name-to-scale registry is loaded from and saved to a JSON config file.
 */
using UnityEngine;
using ni.animation.mesh;
using ni.serialization;
using ni.events;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.spots;
using ni.algo.graph;
using ni.utils;
using ni.utils.str;
using ni.game.based;
using System.Collections.Generic;
using App.Collections;
using App.Data;
using AnimationEditor;
using AppGlobals;
using EditorFactories;
using Events;
using Entity = Events.Entity;
using TweenManager = EditorFactories.TweenManager;

namespace ni.game.logic
{
	public static class ObjectSelector
	{
		/// <summary>
		/// Maps a selector name to a map from owner entity to its selector entity; a null value
		/// means the owner has no selector under that name.
		/// </summary>
		private static readonly HashMap<Str, HashMap<Entity, Entity>> selectsMap = new HashMap<Str, HashMap<Entity, Entity>>();
		/// <summary>
		/// Maps a selector name to a map from owner entity to the checker job started for it;
		/// removeObjectSelector cancels that job and nulls the entry.
		/// </summary>
		private static readonly HashMap<Str, HashMap<Entity, Job>> selectCheckerMap = new HashMap<Str, HashMap<Entity, Job>>();
		
		/// <summary>
		/// Holds scale pairs keyed by name; loadRegistry and getObjectSelectorRegistryItem fill it
		/// and saveRegistry writes it out. Unlike the two maps above, a level unload does not clear
		/// it.
		/// </summary>
		private static readonly Dictionary<Str, ObjectSelectorRegistryItem> ObjectSelectorRegistryRegistry = new Dictionary<Str, ObjectSelectorRegistryItem>();
		private static readonly Str strConfigObjectSelectorRegistry = Str.create("Config/objectSelectorRegistry");

		/// <summary>
		/// Runs once before the class is first used and subscribes cleanUp to level unloads, so
		/// per-name maps from one level do not carry into the next.
		/// </summary>
		static ObjectSelector()
		{
			Globals.Events.registerListener<LevelUnLoadedEvent>(new EventCallback<LevelUnLoadedEvent>(delegate { cleanUp(); }), false);
		}

		/// <summary>
		/// Empties both per-name maps; the selector entities and jobs they referred to are not
		/// touched here.
		/// </summary>
		private static void cleanUp()
		{
			selectsMap.Clear();
			selectCheckerMap.Clear();
		}
		
		/// <summary>
		/// Returns the owner-to-selector map for a name, creating and storing an empty one on first
		/// request so callers never receive null.
		/// </summary>
		private static HashMap<Entity, Entity> getSelects(Str selectorName)
		{
			HashMap<Entity, Entity> selects = selectsMap.GetValue(selectorName);
		
			if (selects == null)
			{
				selects = new HashMap<Entity, Entity>();
				selectsMap.SetValue(selectorName, selects);
			}
			return selects;
		}

		/// <summary>
		/// Get-or-create for the per-name job map, working the same way as getSelects.
		/// </summary>
		private static HashMap<Entity, Job> getSelectChecker(Str selectorName)
		{
			HashMap<Entity, Job> checkers = selectCheckerMap.GetValue(selectorName);
		
			if (checkers == null)
			{
				checkers = new HashMap<Entity, Job>();
				selectCheckerMap.SetValue(selectorName, checkers);
			}
			return checkers;
		}

		/// <summary>
		/// Looks for a live, unselectable animated object that overlaps obj and has a larger z, and
		/// outputs a z just below that object's z. Returns false with z = 0 if either input is dead
		/// or nothing qualifies.
		/// </summary>
		private static bool getSelectorZ(EELevelObject lo, Entity entity, MeshAnimator obj, out float z)
		{
			z = 0.0f;
			if (!entity.isAlive() || !obj.isAlive()) return false;
			Bounds aabb = obj.getAABB();
			// The entity's ResetCounter value is the highest layer index searched. Layers are
			// walked from it down to 0, and each layer's list from its end, so the first hit is
			// the last-listed object in the highest layer.
			ResetCounter zi = entity.GetComponentById<ResetCounter>(ResetCounter.TypeId);
			for (int i = zi.Value; i >= 0; i--)
			{
				List<Entity> entities = lo.getEntities(i);
				for (int j = entities.Count - 1; j >= 0; j--)
				{
					Entity o = entities[j];
					if (!o.isAlive()) continue;
					FeatureCallbackRegistry comp = o.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
					// Only objects without a FeatureCallbackRegistry but with a MeshAnimation are
					// candidates.
					if (comp == null)
					{
						MeshAnimation macomp = o.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
						if (macomp != null)
						{
							MeshAnimator ma = macomp.Animator;
							if (ma.isAlive())
							{
								if (obj.transform.position.z < ma.transform.position.z)
								{
									if (ma.getAABB().Intersects(aabb))
									{
										// Example: obj at z 5.0 and the candidate at 5.5 give a
										// distance of 0.5, so z = 5.499. With the candidate at
										// 5.0005, the distance is 0.0005, so z = 5.00025, halfway
										// between the two.
										float distance = ma.transform.position.z - obj.transform.position.z;
										if (distance > 0.001)z = ma.transform.position.z - 0.001f;
										else z = ma.transform.position.z - distance / 2.0f;
										return true;
									}
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Creates a selector for entity under selectorName, places and scales it, starts tweens on
		/// both the selector and the owner's animator, and starts a checker job. It does nothing if
		/// the owner is already selected under this name, has no MeshAnimation, or
		/// checkPathAndAction returns null.
		/// </summary>
		public static void addObjectSelector(Str selectorName, Entity entity, Str customSelectorResourceName = null)
		{
			bool showSmallSelector;
			var selects = getSelects(selectorName);
			// The existing-selector check uses the owner's GetTail() key, so repeat calls do not
			// stack markers.
			if (selects.GetValue((Entity)entity.GetTail()) != null) return;
			MeshAnimation objMAComponent = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
			if (objMAComponent == null) return;
			MeshAnimator objMA = objMAComponent.Animator;
			// If the owner's animator has a shadow, the shadow's bounds drive placement and the z
			// search, while the parent tween still targets the animator itself.
			MeshAnimator basicMA = objMA;
			if (basicMA.getShadow() != null)
			{
				basicMA = basicMA.getShadow();
			}
			// A null sequence means the selector type is "no" or no work feature can be found, so
			// nothing is created.
			Str sequenceName = checkPathAndAction(entity, objMAComponent, out showSmallSelector);
			if (sequenceName == null) return;

			App.Caching.Entity selectorRO = null;
			// A custom resource overrides the built-in small and big selector animators, whatever
			// spot the owner has.
			if (!Str.isNullOrEmpty(customSelectorResourceName))
			{
				selectorRO = new MeshAnimatorSerializer(customSelectorResourceName).createEntity();
			}

			GroupMembership scale = entity.GetComponentById<GroupMembership>(GroupMembership.TypeId);
			float scaleX = scale.GetScaleX();
			float scaleY = scale.GetScaleY();
			
			// A smallSelector dot takes priority over a bigSelector dot. The matching built-in
			// animator is created only if no custom resource was given.
			Dot selectorSpot = DotRegistry.FindFirstDot(entity, SystemStrings.str_smallSelector);
			if (selectorSpot == null)
			{
				selectorSpot = DotRegistry.FindFirstDot(entity, SystemStrings.str_bigSelector);
				if (selectorSpot != null && selectorRO == null)
				{
					selectorRO = new MeshAnimatorSerializer(SystemStrings.str_selectorMAName, sequenceName).createEntity();
				}
			}
			else
			{
				if (selectorRO == null)
				{
					selectorRO = new MeshAnimatorSerializer(SystemStrings.str_selectorSmallMAName, sequenceName).createEntity();
				}
				// A small-selector dot applies the small scale factors even when a custom resource
				// is used.
				scaleX *= GameSettings.SmallSelectorScaleX();
				scaleY *= GameSettings.SmallSelectorScaleY();
			}

			// This block runs only when there is no dot and no custom resource. The descriptor's
			// selector type, reported through showSmallSelector, then picks the small or big
			// animator.
			if (selectorSpot == null && selectorRO == null)
			{
				if (showSmallSelector)
				{
					selectorRO = new MeshAnimatorSerializer(SystemStrings.str_selectorSmallMAName, sequenceName).createEntity();
					scaleX *= GameSettings.SmallSelectorScaleX();
					scaleY *= GameSettings.SmallSelectorScaleY();
				}
				else
				{
					selectorRO = new MeshAnimatorSerializer(SystemStrings.str_selectorMAName, sequenceName).createEntity();
				}
			}
			
			selects.SetValue(entity, (Entity)selectorRO.GetTail());

			MeshAnimation selectorMAC = selectorRO.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
			MeshAnimator selectorMA = selectorMAC.Animator;
			EELevelObject lo = (EELevelObject)LevelObject.getLevelObject();
			// The selector is added to the level's grid layer rather than under the owner, so its
			// position must be set explicitly below.
			lo.getGridLayer().addChild(selectorMA);
			TransformController selectorZicomp = selectorRO.GetComponentById<TransformController>(TransformController.TypeId);
			TransformController ownerZicomp = entity.GetComponentById<TransformController>(TransformController.TypeId);
			if (selectorSpot != null)
			{
				Vector2 pos = (Vector2)DotRegistry.ComputeDotPosition(entity, selectorSpot, null, false);
				selectorZicomp.PositionX = pos.x;
				selectorZicomp.PositionY = pos.y;
			}
			else
			{
				// Without a dot, the selector is centred on the owner's x, and its y comes from
				// the owner's bounds measured before scaling.
				Bounds activeAABBBeforeScaleY = basicMA.recalculateBounds();

				selectorZicomp.PositionX = ownerZicomp.PositionX - ownerZicomp.Offset.x;

				Bounds selectorAABB = selectorMA.recalculateBounds();
				
				float activeAABBAfterScaleY = (activeAABBBeforeScaleY.max.y - activeAABBBeforeScaleY.min.y) * ownerZicomp.GetScaleY();
				float selectorAABBAfterScaleY = selectorAABB.max.y - selectorAABB.min.y;
				
				// Example: bounds min.y -1 and max.y 3 with owner scaleY 1 give a height of 4.
				// Against a selector height of 2, y = ownerY - 1 + 0.8 - offset.y, which is near
				// the bottom. If the owner were shorter than the selector, y would be ownerY + 1 -
				// offset.y, the bounds' vertical centre.
				if (activeAABBAfterScaleY > selectorAABBAfterScaleY)
				{
					selectorZicomp.PositionY = ownerZicomp.PositionY + activeAABBBeforeScaleY.min.y + selectorAABBAfterScaleY * 0.4f - ownerZicomp.Offset.y;
				}
				else
				{
					selectorZicomp.PositionY = ownerZicomp.PositionY + activeAABBBeforeScaleY.max.y - (activeAABBBeforeScaleY.max.y - activeAABBBeforeScaleY.min.y) / 2.0f - ownerZicomp.Offset.y;
				}

			}
			float zz;
			// If an overlapping object sits at a larger z, the selector takes an absolute z just
			// below it. Otherwise it sits at the owner's z plus 9 in local space.
			bool zBound = getSelectorZ(lo, entity, basicMA, out zz);
			if (zBound)
			{
				selectorZicomp.PositionZ = zz;
				selectorZicomp.UseLocalSpace = false;
			}
			else
			{
				selectorZicomp.PositionZ = ownerZicomp.PositionZ + 9.0f;
				selectorZicomp.UseLocalSpace = true;
			}

			// Absolute owner scales are used so that a mirrored owner (negative scale) does not
			// flip the selector.
			selectorZicomp.SetScale(scaleX * Mathf.Abs(ownerZicomp.GetScaleX()), scaleY * Mathf.Abs(ownerZicomp.GetScaleY()));
			selectorZicomp.ApplyTransform();
			
			IDisposableHandle selectTween = TweenFactory.CreateEntityScaleTween(selectorRO, false);
			IDisposableHandle parentTween = TweenFactory.CreateMeshAnimatorTween(objMA, false);
			
			TweenManager.AddTween(selectTween);
			TweenManager.AddTween(parentTween);
			
			// When the selector is destroyed, its own tween is destroyed. The owner's tween is
			// stopped and destroyed too, but only if the owner's animator is still alive;
			// otherwise the owner's own handler below has already done that.
			selectorMA.addDestroyHandler(new HookHandler(() =>
			{
				selectTween.destroy(false);
				if (objMA.isAlive())
				{
					parentTween.Stop(false);
					parentTween.destroy(false);
				}
			}));
			
			objMA.addDestroyHandler(new HookHandler(() =>
			{
				parentTween.Stop(false);
				parentTween.destroy(false);
			}));
			
			// job is declared before the lambda is assigned so the lambda can cancel its own job.
			// The job stops when the owner or selector dies, removes the selector once
			// checkPathAndAction returns null, and otherwise follows sequence changes.
			Job job = null;
			job = Globals.SecondaryTicker.CreateJob(100, () =>
			{
				if (!entity.isAlive() || selectorMA == null || !selectorMA.isAlive())
				{
					Globals.SecondaryTicker.CancelJob(job);
					return;
				}
				Str newSequenceName = checkPathAndAction(entity, objMAComponent, out showSmallSelector);
				
				if (newSequenceName == null)
				{
					Globals.SecondaryTicker.CancelJob(job);
					removeObjectSelector(selectorName, entity);
				}
				else
				{
					// The current frame is kept when switching sequence, so a state change does
					// not restart the selector animation from frame 0.
					if (selectorMA.getCurrentSequenceName(false) != newSequenceName)
					{
						int currentSequenceFrame = selectorMA.getCurrentSequenceFrame();
						selectorMA.setSequence(newSequenceName, false);
						selectorMA.setFrame(currentSequenceFrame);
					}
				}

			}, "selectChecker", true);

			HashMap<Entity, Job> checkers = getSelectChecker(selectorName);
			checkers.SetValue(entity, job);
		}

		/// <summary>
		/// Cancels the owner's checker job and nulls its entry, then detaches and destroys the
		/// selector. Calling this for an owner with no selector only creates empty per-name maps.
		/// </summary>
		public static void removeObjectSelector(Str selectorName, Entity entity)
		{
			var checkers = getSelectChecker(selectorName);
			Job jobKey = checkers.GetValue(entity);
			if (jobKey != null)
			{
				Globals.SecondaryTicker.CancelJob(jobKey);
				checkers.SetValue(entity, null);
			}
			var selects = getSelects(selectorName);
			Entity selectedObject = selects.GetValue((Entity)entity.GetTail());
			if (selectedObject != null)
			{
				selects.SetValue((Entity)entity.GetTail(), null);
				// Any ConditionalModifier on the selector is applied before the selector is
				// destroyed.
				var hf = selectedObject.GetComponentById<ConditionalModifier>(ConditionalModifier.TypeId);
				if (hf != null) hf.apply(selectedObject);
				Globals.Text.DestroyEntity(selectedObject);
			}
		}

		/// <summary>
		/// Decides which selector sequence reflects the entity's work state; null means it should
		/// have no selector. isSmall is true unless the descriptor's selector type is "big".
		/// </summary>
		private static Str checkPathAndAction(App.Caching.Entity entity, MeshAnimation objMA, out bool isSmall)
		{
			isSmall = false;
			if (!entity.isAlive()) return null;
			FeatureCallbackRegistry ann = entity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
			if (ann == null) return null;
			if (ann.descriptor == null) return null;
			isSmall = ann.descriptor.getSelectorType() != "big";
			
			if (ann.descriptor.getSelectorType() == "no")
				return null;
			// The entity's own queue-for-work feature is used first. Failing that, the first entry
			// of its features menu is used, and if neither exists the result is null.
			FeatureBase feature = EntityUtils.getQueueForWorkFeature(entity);
			if (feature == null)
			{
				FeaturesMenuFeature fmf = ann.descriptor.getFeature(SystemStrings.str_featuresMenu) as FeaturesMenuFeature;
				if (fmf == null) return null;
				UnorderedList<FeatureBase> list = fmf.getFeaturesInMenu();
				feature = list.Get(0);
				if (feature == null) return null;
			}
			QueueForWorkAction qfw = feature.getActionByType(SystemStrings.str_queueForWork) as QueueForWorkAction;
			Str sequenceName;
			if (qfw == null)
			{
				// A feature without a queueForWork action always shows idle2.
				sequenceName = SystemStrings.str_idle2;
			}
			else
			{
				// idle0 or idle1 is used only when a path to a worker base exists and is passable.
				// idle0 means the feature can do actions now; idle1 means it cannot.
				List<Node<SpotNode>> path = WorkerBaseFeature.findPathTo(entity, out WorkerBaseFeature workerBase, qfw.myActor);
				if (path != null && WorkerBaseFeature.isPathPassable(path) && workerBase != null)
				{
					if (feature.canDoActions())
					{
						sequenceName = SystemStrings.str_idle0;
					}
					else
					{
						sequenceName = SystemStrings.str_idle1;
					}
				}
				else
				{
					sequenceName = SystemStrings.str_idle2;
					// With no usable path, small selectors always show idle2. A big selector on an
					// entity outside the levelUpBoost group shows idle1 instead, unless the
					// owner's animator is currently in idle0.
					if (!isSmall)
					{
						GroupMembership am = entity.GetComponentById<GroupMembership>(GroupMembership.TypeId);
						if (am == null || am.Names.IndexOf(SystemStrings.str_levelUpBoost) == -1)
						{
							if (objMA.Animator.getCurrentSequenceName(false) != SystemStrings.str_idle0) 
							{
								sequenceName = SystemStrings.str_idle1;
							}
						}
					}
				}
				
			}

			return sequenceName;
		}

		/// <summary>
		/// Rebuilds the registry from Config/objectSelectorRegistry. Entries without a name are
		/// skipped, missing scales default to 1, and a repeated name keeps its last values. If the
		/// file cannot be read, the registry is left empty.
		/// </summary>
		public static void loadRegistry()
		{
			ObjectSelectorRegistryRegistry.Clear();
			
			JsonSerializer root = JsonSerializer.createFromTextFile(strConfigObjectSelectorRegistry, false);
			if (root != null)
			{
				JsonSerializer.Array objects = root.getArray("objectsGlobalObjectSelector");
				for (int i = 0; i < objects.size(); i++)
				{
					Str name = objects.getItem(i).getStr("name");
					float scaleX = objects.getItem(i).getFloat("scaleX", 1.0f);
					float scaleY = objects.getItem(i).getFloat("scaleY", 1.0f);
					if (!Str.isNullOrEmpty(name))
					{
						ObjectSelectorRegistryItem item = getObjectSelectorRegistryItem(name);
						item.ScaleX = scaleX;
						item.ScaleY = scaleY;
					}
				}
			}
		}

		/// <summary>
		/// Writes the registry in sorted key order, skipping all-default items and omitting any
		/// scale equal to 1. loadRegistry restores omitted scales as 1, so a save followed by a
		/// load round-trips.
		/// </summary>
		public static void saveRegistry()
		{
			JsonSerializer root = new JsonSerializer();
			JsonSerializer.Array objects = root.addArray("objectsGlobalObjectSelector");

			List<Str> keys = new List<Str>(ObjectSelectorRegistryRegistry.Keys);
			keys.Sort();
			
			for (int i = 0; i < keys.Count; i++)
			{
				ObjectSelectorRegistryItem item = getObjectSelectorRegistryItem(keys[i]);
				if (item.isDefault()) continue;
				
				JsonSerializer js = objects.addItem();
				js.add("name", keys[i]);
				if (item.ScaleX != 1.0f) js.add("scaleX", item.ScaleX);
				if (item.ScaleY != 1.0f) js.add("scaleY", item.ScaleY);
			}
			
			// Writes to the project's Assets/Resources/Common/Config folder, the source of the
			// resource path that loadRegistry reads.
			string path = "Assets" + "/" + "Resources/Common/Config/objectSelectorRegistry" + ".txt";
			TextFileWriter fileTools = new TextFileWriter(path);
			fileTools.write(root.serialize());	
		}
		
		/// <summary>
		/// Get-or-create. Any lookup of an unknown name adds a default item, but saveRegistry does
		/// not write such items while they stay at 1 and 1.
		/// </summary>
		public static ObjectSelectorRegistryItem getObjectSelectorRegistryItem(Str name)
		{
			ObjectSelectorRegistryRegistry.TryGetValue(name, out var item);
			if (item == null)
			{
				item = new ObjectSelectorRegistryItem();
				ObjectSelectorRegistryRegistry.Add(name, item);
			}

			return item;
		}

	}
	
	/// <summary>
	/// A per-name pair of selector scale factors; 1 and 1 count as the default.
	/// </summary>
	public class ObjectSelectorRegistryItem
	{
		public float ScaleX = 1.0f;
		public float ScaleY = 1.0f;
		
		public bool isDefault()
		{
			return ScaleX == 1.0f && ScaleY == 1.0f;
		}
		
		public void setDefault()
		{
			ScaleX = 1.0f;
			ScaleY = 1.0f;
		}
	}
}
