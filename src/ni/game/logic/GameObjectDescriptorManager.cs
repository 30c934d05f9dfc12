/*
 * Registers game object descriptors by role and by binding key, along with entity factories per
 * role, handlers per role type, craft recipes, and the entities currently bound to each role.
 * createAndBindEntity finds the role's descriptor, builds the entity with the role's factory or
 * from a mesh animator named after the descriptor, and runs the role-type handler. It then sets
 * the descriptor's sequence, places the entity on the level's grid layer and binds it. bindEntity
 * resolves a descriptor from the entity's animator name, current sequence and bound name, and
 * unbinds any descriptor bound before. Descriptors call back into _addRole and _removeRole, and
 * the static hooks are shared by every descriptor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ni.serialization;
using ni.utils.math;
using ni.utils.str;
using ni.game.logic.craft;
using ni.game.based;
using ni.utils;
using ni.animation.mesh;
using ni.game.logic.features;
using App.Collections;
using App.Data;
using AppGlobals;
using Events;

namespace ni.game.logic
{
	public class GameObjectDescriptorManager
	{
		public delegate Entity EntityFabric();
		public delegate void EntityFunction(Entity entity, Str role);
		public delegate void DelegateBindingHook(Entity entity, GameObjectDescriptor god);

		/// <summary>
		/// Static, so they apply to every descriptor's bind and unbind. While bindHook is null,
		/// GameObjectDescriptor.bind installs no click listener.
		/// </summary>
		public static DelegateBindingHook bindHook;
		public static DelegateBindingHook unbindHook;

		private HashMap<Str, GameObjectDescriptor> myRoles = new HashMap<Str, GameObjectDescriptor>();
		/// <summary>
		/// Keyed by binding key, such as "Dog#Idle$Sitting". The lookups in getGameObjectDescriptor
		/// use this map, not myRoles.
		/// </summary>
		private HashMap<Str, GameObjectDescriptor> myBindings = new HashMap<Str, GameObjectDescriptor>();
		private HashMap<Str, EntityFabric> myFabrics = new HashMap<Str, EntityFabric>();
		private HashMap<Str, EntityFunction> myRoleTypeHandlers = new HashMap<Str, EntityFunction>();
		/// <summary>
		/// Per role, the tails of the entities bound to it. _addRole and _removeRole update these
		/// lists during bind and unbind.
		/// </summary>
		private HashMap<Str, List<Entity>> myEntityRoles = new HashMap<Str, List<Entity>>();

		private HashMap<Str, CraftRecipe> myCraftRecipesByName = new HashMap<Str, CraftRecipe>();
		private HashMap<Str, List<CraftRecipe>> myCraftRecipesByType = new HashMap<Str, List<CraftRecipe>>();
		/// <summary>
		/// Each type is listed once, in the order it was first seen, because it is only added when
		/// its list is created.
		/// </summary>
		private List<Str> myCraftRecipeTypes = new List<Str>();
		private List<CraftRecipe> myCraftRecipes = new List<CraftRecipe>();

		private GameObjectDescriptor myEmptyGameObjectDescriptor = new GameObjectDescriptor();

		public GameObjectDescriptorManager()
		{
		}

		public void registerRoleFabric(Str role, EntityFabric fabric)
		{
			myFabrics.Put(role, fabric);
		}

		public void registerRoleTypeHandler(Str roleType, EntityFunction handler)
		{
			myRoleTypeHandlers.Put(roleType, handler);
		}

		public EntityFunction getRoleTypeHandler(Str roleType)
		{
			return myRoleTypeHandlers.GetValue(roleType);
		}

		public void registerDescriptor(GameObjectDescriptor gameObjectDescriptor)
		{
			myRoles.Put(gameObjectDescriptor.getRole(), gameObjectDescriptor);
			myBindings.Put(gameObjectDescriptor.getBindingKey(), gameObjectDescriptor);
		}

		public GameObjectDescriptor getDescriptor(Str role)
		{
			return myRoles.GetValue(role);
		}

		public GameObjectDescriptor getEmptyDescriptor()
		{
			return myEmptyGameObjectDescriptor;
		}

		/// <summary>
		/// Every recipe goes into the flat list and the by-name map. Only recipes with a non-empty
		/// type are grouped by type.
		/// </summary>
		public void registerCraftDescriptor(JsonSerializer jsonCraft)
		{
			var craft = new CraftRecipe();
			craft.unSerialize(jsonCraft);
			Str name = craft.getName();
			myCraftRecipes.Add(craft);
			myCraftRecipesByName.SetValue(name, craft);

			Str type = craft.getType();
			if (!Str.isNullOrEmpty(type))
			{
				List<CraftRecipe> recipesOfType = myCraftRecipesByType.GetValue(type);
				if (recipesOfType == null)
				{
					recipesOfType = new List<CraftRecipe>();
					myCraftRecipesByType.Put(type, recipesOfType);
					myCraftRecipeTypes.Add(type);
				}
				recipesOfType.Add(craft);
			}
		}

		public List<Str> getCraftRecipeTypes()
		{
			return myCraftRecipeTypes;
		}

		public List<CraftRecipe> getCraftRecipes()
		{
			return myCraftRecipes;
		}

		public CraftRecipe getCraftRecipeByName(Str recipeName)
		{
			return myCraftRecipesByName.GetValue(recipeName);
		}

		public List<CraftRecipe> getCraftRecipesByType(Str recipeType)
		{
			return myCraftRecipesByType.GetValue(recipeType);
		}

		/// <summary>
		/// Returns false for an unknown type and also when no recipe of that type is available at
		/// accessLevel.
		/// </summary>
		public bool isAnyCraftRecipeAvailable(Str recipeType, int accessLevel)
		{
			List<CraftRecipe> recipes = getCraftRecipesByType(recipeType);
			if (recipes == null)
				return false;
			for (int i = 0; i < recipes.Count; i++)
			{
				CraftRecipe recipe = recipes[i];
				if (recipe.isAvailable(accessLevel))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Returns null when no descriptor is registered for the role. With bind false, the entity
		/// is created and placed but left for the caller to bind.
		/// </summary>
		public Entity createAndBindEntity(Str role, bool bind = true)
		{
			GameObjectDescriptor god = myRoles.GetValue(role);
			if (god == null)
			{
				return null;
			}

			Entity result;
			EntityFabric entityFabric = myFabrics.GetValue(role);
			// A registered factory takes precedence over building a mesh animator from the
			// descriptor's name.
			if (entityFabric != null)
				result = entityFabric();
			else
			{
				MeshAnimatorSerializer mas = new MeshAnimatorSerializer(god.getName());
				result = mas.createEntity(null);
			}

			// The handler is chosen by the descriptor's role type, but it receives the role
			// itself.
			EntityFunction roleTypeHandler = myRoleTypeHandlers.GetValue(god.getRoleType());
			if (roleTypeHandler != null)
			{
				roleTypeHandler(result, role);
			}

			var animation = result.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
			var meshAnimator = animation.Animator;

			// The sequence is set before binding because bindEntity finds the descriptor from the
			// animator's current sequence name, and that lookup must produce this descriptor's
			// binding key.
			meshAnimator.setSequence(god.getSequence(), false);

			var location = result.GetComponentById<TransformController>(TransformController.TypeId);
			EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
			// The entity's transform is parented to the grid layer of the current level.
			levelObject.getGridLayer().addChild(location.BaseObject);

			if (bind)
				bindEntity(result);
			
			return result;
		}
		
		public GameObjectDescriptor getGameObjectDescriptor(Str descriptorName)
		{
			return myBindings.GetValue(descriptorName);
		}

		public void bindEntity(Entity entity)
		{
			// The descriptor is resolved from the entity's animation state, not from the role, so
			// it can be a different descriptor if another one's key matches more closely.
			GameObjectDescriptor gameObjectDescriptor = getGameObjectDescriptor(entity);
			if (gameObjectDescriptor == null)
				return;

			// The FeatureCallbackRegistry component records which descriptor is bound to the
			// entity. It is created on the first bind. On later binds, the previous descriptor is
			// unbound first so that its features and role entry are released before the new bind.
			FeatureCallbackRegistry entityGod = entity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
			if (entityGod == null)
				entityGod = entity.AddAndGetComponent<FeatureCallbackRegistry>(Globals.Text.CreateComponent<FeatureCallbackRegistry>());
			else
			{
				// HACK - UNBIND CURRENT
				if (entityGod.descriptor != null)
					entityGod.descriptor.unbind(entity);
			}

			entityGod.descriptor = gameObjectDescriptor;
			gameObjectDescriptor.bind(entity);
		}

		public GameObjectDescriptor getGameObjectDescriptor(Entity entity)
		{
			// Entities without a MeshAnimation get no descriptor.
			var animation = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
			if (animation == null)
				return null;

			var elObjectName = entity.GetComponentById<NameBinding>(NameBinding.TypeId);
			return getGameObjectDescriptor(animation.Animator.getName(), animation.Animator.getCurrentSequenceName(true), elObjectName.BoundName);
		}

		/// <summary>
		/// Goes from most to least specific: name "Dog", sequence "Idle" and ObjName "Sitting" try
		/// "Dog#Idle$Sitting", then "Dog#Idle", then "Dog". These are the same forms that
		/// GameObjectDescriptor.unSerialize builds.
		/// </summary>
		public GameObjectDescriptor getGameObjectDescriptor(Str name, Str sequence, Str ObjName)
		{
			#region why?
			string bigName = name.String + "#" + sequence;
			string bigName2 = bigName + "$" + ObjName;

			GameObjectDescriptor gameObjectDescriptor = myBindings.GetValue(Str.create(bigName2));
			if (gameObjectDescriptor == null)
			{
				gameObjectDescriptor = myBindings.GetValue(Str.create(bigName));
				if (gameObjectDescriptor == null)
				{
					gameObjectDescriptor = myBindings.GetValue(name);
					if (gameObjectDescriptor == null)
						return null;
				}
			}
			#endregion

			return gameObjectDescriptor;
		}

		public void _addRole(Str role, Entity entity)
		{
			List<Entity> set = myEntityRoles.GetValue(role);
			if (set == null)
			{
				set = new List<Entity>();
				myEntityRoles.Put(role, set);
			}
			// Stores the entity's tail, and _removeRole removes by the same tail, so the two calls
			// match. A second bind adds a second entry, and List.Remove takes out only one.
			set.Add((Entity)(object)entity.GetTail());
		}

		public void _removeRole(Str role, App.Caching.Entity entity)
		{
			List<Entity> set = myEntityRoles.GetValue(role);
			if (set != null)
			{
				set.Remove((Entity)(object)entity.GetTail());
			}
		}

		/// <summary>
		/// Only forgets the role lists. Entities are not unbound.
		/// </summary>
		public void removeAllRoles()
		{
			myEntityRoles.Clear();
		}

		/// <summary>
		/// An unknown role gets a new empty list that is stored in the map, so the caller holds the
		/// same list that later _addRole calls fill.
		/// </summary>
		public List<Entity> getEntitiesWithRole(Str role)
		{
			List<Entity> result = myEntityRoles.GetValue(role);;
			if (result == null)
			{
				result = new List<Entity>();
				myEntityRoles.Put(role, result);
			}
			return result;
		}
	}
}
