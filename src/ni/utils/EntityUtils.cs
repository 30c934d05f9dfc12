/*
 * Static helpers for entities. They check validity, destroy an entity (optionally after a final
 * animation), and store flags in the WorkBlackboard. They also look up features, the localized
 * name and the position, turn an entity toward a point, manage tweens, and undo tutorial
 * darkening. Flags count as set when any non-null value exists under their key, so an entity
 * without a blackboard reports every flag as unset.
 */
namespace ni.utils
{
	using System.Collections.Generic;
	using AnimationEditor;
	using App.Data;
	using AppGlobals;
	using EditorFactories;
	using Events;
	using ni.game.based;
	using ni.game.logic;
	using ni.game.logic.features;
	using ni.game.logic.workqueue;
	using ni.utils.str;
	using UnityEngine;

	public static class EntityUtils
	{
		private static readonly Str str_markedAsDestroyed = Str.create("markedAsDestroyed");

		public static bool isEntityValid(App.Caching.Entity entity)
		{
			// Valid means non-null, alive and holding at least one component.
			return entity != null && entity.isAlive() && entity.GetComponentCount() > 0;
		}

		public static void destroyEntity(App.Caching.Entity entity)
		{
			if (!isEntityValid(entity))
			{
				return;
			}

			// Destruction acts on the entity returned by GetTail, cast to Entity.
			Entity target = (Entity)entity.GetTail();
			ConditionalModifier modifier = target.GetComponentById<ConditionalModifier>(ConditionalModifier.TypeId);
			if (modifier != null)
			{
				// Any conditional modifier is applied before the entity is destroyed.
				modifier.apply(target);
			}

			Globals.Text.DestroyEntity(target);
		}

		public static void destroyGameplayEntity(App.Caching.Entity entity, string animation)
		{
			// The mark makes later calls no-ops, so the final animation is not restarted; this
			// needs a blackboard to hold the mark.
			if (!isEntityValid(entity) || isMarkedAsDestroyed(entity))
			{
				return;
			}

			WorkBlackboard blackboard = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
			if (blackboard != null)
			{
				// Marked before the animation starts, so calls made during it return early.
				blackboard.values.SetValue(str_markedAsDestroyed, true);
			}

			MeshAnimation meshAnimation = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
			// With no animation name, no MeshAnimation or no animator, destruction happens at
			// once.
			if (string.IsNullOrEmpty(animation) || meshAnimation == null || meshAnimation.Animator == null)
			{
				destroyEntity(entity);
				return;
			}

			meshAnimation.Animator.setSequence(Str.create(animation), false);
			// The hook goes through destroyEntity, which checks validity again, so an entity
			// already gone when the animation ends is skipped.
			meshAnimation.Animator.setEndAnimationHook(() => { destroyEntity(entity); });
		}

		public static bool isMarkedAsDestroyed(App.Caching.Entity entity)
		{
			// Any non-null value counts as marked, even false.
			return getObjectFromBlackboard(entity, str_markedAsDestroyed) != null;
		}

		public static object getObjectFromBlackboard(App.Caching.Entity entity, Str key)
		{
			// entity must be non-null here; unlike removeDarken, there is no null check.
			WorkBlackboard blackboard = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
			if (blackboard == null)
			{
				return null;
			}

			return blackboard.values.GetValue(key);
		}

		public static void setUnderConstruction(App.Caching.Entity entity)
		{
			WorkBlackboard blackboard = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
			if (blackboard != null)
			{
				blackboard.values.SetValue(SystemStrings.str_EntityUnderConstruction, true);
			}
		}

		public static bool isUnderConstruction(App.Caching.Entity entity)
		{
			return getObjectFromBlackboard(entity, SystemStrings.str_EntityUnderConstruction) != null;
		}

		public static void disableClickActions(App.Caching.Entity entity)
		{
			WorkBlackboard blackboard = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
			if (blackboard != null)
			{
				blackboard.values.SetValue(SystemStrings.str_clickActionsDisabled, true);
			}
		}

		public static void enableClickActions(App.Caching.Entity entity)
		{
			WorkBlackboard blackboard = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
			if (blackboard != null)
			{
				// The key is removed rather than set to false, because the check is only for
				// presence.
				blackboard.values.Remove(SystemStrings.str_clickActionsDisabled);
			}
		}

		public static bool isClickActionsDisabled(App.Caching.Entity entity)
		{
			return getObjectFromBlackboard(entity, SystemStrings.str_clickActionsDisabled) != null;
		}

		public static bool isMarked(Entity entity)
		{
			return UnitWorkQueue.isEntityMarked(entity);
		}

		public static FeatureBase getQueueForWorkFeature(App.Caching.Entity entity)
		{
			FeatureCallbackRegistry registry = entity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
			if (registry == null || registry.descriptor == null)
			{
				return null;
			}

			List<FeatureBase> features = registry.descriptor.getFeatures();
			for (int i = 0; i < features.Count; i++)
			{
				// Returns the first QueueForWorkFeature in descriptor order, or null if there is
				// none.
				if (features[i] is QueueForWorkFeature)
				{
					return features[i];
				}
			}

			return null;
		}

		public static string getLocalizedName(App.Caching.Entity entity)
		{
			FeatureCallbackRegistry registry = entity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
			if (registry == null || registry.descriptor == null)
			{
				// An empty string when there is no registry or descriptor.
				return string.Empty;
			}

			return registry.descriptor.getLocalizedName();
		}

		public static Vector3 getPosition(App.Caching.Entity entity)
		{
			// Requires a TransformController component; its absence is not handled.
			return entity.GetComponentById<TransformController>(TransformController.TypeId).GetPosition();
		}

		public static void rotateEntityToPoint(App.Caching.Entity entity, Vector2 point)
		{
			DirectionSector sector = entity.GetComponentById<DirectionSector>(DirectionSector.TypeId);
			TransformController transform = entity.GetComponentById<TransformController>(TransformController.TypeId);
			if (sector == null || transform == null)
			{
				return;
			}

			sector.SetOrientationFromPoints(point, transform.GetPosition());
			MeshAnimation meshAnimation = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
			if (meshAnimation != null && meshAnimation.Animator != null)
			{
				// The animator's camera index follows the newly set sector.
				meshAnimation.Animator.setCameraIndex(sector.GetSector());
			}
		}

		public static void addTweenToTweenComponent(App.Caching.Entity entity, Str key, IDisposableHandle tween, bool replace)
		{
			Events.TweenManager tweens = entity.GetComponentById<Events.TweenManager>(Events.TweenManager.TypeId);
			if (tweens == null)
			{
				return;
			}

			// Without replace, an existing tween under the key is kept; with replace, AddTween is
			// called either way.
			if (!replace && tweens.GetTween(key) != null)
			{
				return;
			}

			tweens.AddTween(key, tween);
		}

		public static IDisposableHandle getTweenFromTweenComponent(App.Caching.Entity entity, Str key)
		{
			Events.TweenManager tweens = entity.GetComponentById<Events.TweenManager>(Events.TweenManager.TypeId);
			return tweens == null ? null : tweens.GetTween(key);
		}

		public static void destroyTweenFromTweenComponent(App.Caching.Entity entity, Str key)
		{
			Events.TweenManager tweens = entity.GetComponentById<Events.TweenManager>(Events.TweenManager.TypeId);
			if (tweens != null)
			{
				tweens.destroyTween(key);
			}
		}

		public static void removeDarken(App.Caching.Entity entity)
		{
			if (entity == null)
			{
				return;
			}

			destroyTweenFromTweenComponent(entity, SystemStrings.str_tutorialDarkenHSBA);
			destroyTweenFromTweenComponent(entity, SystemStrings.str_tutorialDarkenRGBT);
			RendererReference renderer = entity.GetComponentById<RendererReference>(RendererReference.TypeId);
			if (renderer != null && renderer.Renderer != null)
			{
				// After both tutorial tweens are destroyed, the renderer's HSBA effect is reset to
				// (0, 0, 0, 1).
				renderer.Renderer.setEffectHSBA(new Vector4(0, 0, 0, 1));
			}
		}

		public static void removeDarkenFromWindow(BaseObject window)
		{
			removeDarken(window.getEntity());
			// Covers the window and all its descendants; children whose entity is null are skipped
			// by removeDarken's null check.
			window.forEachChildren<BaseObject>((BaseObject child) =>
			{
				removeDarken(child.getEntity());
				return true;
			}, true);
		}
	}
}
