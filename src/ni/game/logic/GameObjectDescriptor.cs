/*
 * Describes one kind of game object loaded from JSON and attaches it to entities. unSerialize
 * reads the role, name, sequence and object name, builds a binding key from them, and loads the
 * listed features. The features are kept both in an ordered list and in a map by name, and
 * addFeature and removeFeature keep the two in step. bind hands the entity to each feature,
 * records it under the role in Globals.Descriptors, and, when a manager bind hook is installed,
 * adds a click listener that fires events. unbind reverses this in the opposite order, and skips
 * entities whose blackboard marks them as unbound.
 */
using System;
using System.Collections.Generic;
using ni.serialization;
using ni.utils.math;
using ni.utils.str;
using ni.utils;
using UnityEngine;
using ni.game.logic.craft;
using ni.game.based;
using ni.game.gameresources.events;
using ni.game.logic.features;
using App.Collections;
using App.Data;
using AppGlobals;
using Events;

namespace ni.game.logic
{
	public class GameObjectDescriptor : ISerializable
	{
		private Str myRoleType;
		private string mySelectorType;
		private Str myName;
		private string myLocalizedName;
		private Str mySequence;
		private string myObjName;
		private Str myBindingKey;
		private Str[] myBaseRole;
		private bool mySpotBlocker;
		/// <summary>
		/// Starts as Str.Empty, so a descriptor that was never unserialized returns an empty role
		/// rather than null.
		/// </summary>
		private Str myRole = Str.Empty;
		/// <summary>
		/// The list fixes the order in which features are bound and unbound, and the map gives
		/// lookup by name.
		/// </summary>
		private readonly List<FeatureBase> myFeatures = new List<FeatureBase>();
		private readonly HashMap<Str, FeatureBase> myFeaturesByName = new HashMap<Str, FeatureBase>();
		
		public GameObjectDescriptor()
		{
		}

		public Str getRole()
		{
			return myRole;
		}

		public Str getName()
		{
			return myName;
		}

		public void setLocalizedName(string localizedName)
		{
			myLocalizedName = localizedName;
		}
		
		public void setName(Str name)
		{
			myName = name;
		}

		/// <summary>
		/// With no localized name, the raw name is wrapped in percent signs: name "Dog" gives
		/// "%Dog%".
		/// </summary>
		public string getLocalizedName()
		{
			if (!string.IsNullOrEmpty(myLocalizedName))
				return myLocalizedName;

			return "%" + getName() + "%";
		}

		public Str getSequence()
		{
			return mySequence;
		}

		public string getObjName()
		{
			return myObjName;
		}
		
		public Str getBindingKey()
		{
			return myBindingKey;
		}

		public bool isSpotBlocker()
		{
			return mySpotBlocker;
		}

		/// <summary>
		/// removeFeature(Str) treats a null result from this lookup as meaning no such feature.
		/// </summary>
		public FeatureBase getFeature(Str featureName)
		{
			return myFeaturesByName.GetValue(featureName);
		}

		public Str getRoleType()
		{
			return myRoleType;
		}

		public string getSelectorType()
		{
			return mySelectorType;
		}

		public Str[] getBaseRole()
		{
			return myBaseRole;
		}

		public void unSerialize(JsonSerializer serializer)
		{
			myRole = serializer.getStr("role");
			myRoleType = serializer.getStr("roleType");
			mySelectorType = serializer.getString("selectorType", string.Empty);
			myName = serializer.getStr("name");
			myLocalizedName = serializer.getString("name.locale", null);
			mySequence = serializer.getStr("sequence");
			myObjName = serializer.getString("objName", string.Empty);
			Str baseRole = serializer.getStr("baseRole");
			// A value like "a;b" becomes ["a", "b"]. The field stays null when baseRole is absent
			// or empty.
			if (!Str.isNullOrEmpty(baseRole))
				myBaseRole = baseRole.split(';');
			mySpotBlocker = serializer.getBool("spotBlocker");

			// Builds the key that GameObjectDescriptorManager registers this descriptor under. Its
			// lookup tries name#sequence$objName, then name#sequence, then the bare name, so each
			// optional part here is appended only when it is present.
			string bk = myName.String; // e.g., "Dog"
			if (!Str.isNullOrEmpty(mySequence))
				bk += "#" + mySequence; // "Dog#Idle"
			if (!string.IsNullOrEmpty(myObjName))
				bk += "$" + myObjName; // "Dog#Idle$Sitting"

			myBindingKey = Str.create(bk);

			JsonSerializer.Array features = serializer.getArray("features");
			if (features != null)
			{
				for (int i = 0; i < features.size(); i++)
				{
					JsonSerializer featureJson = features.getItem(i);
					var feature = FeatureFabric.loadFromJson(featureJson);
					// Features are added in JSON order, which is the order bind and unbind later
					// visit them.
					addFeature(feature);
				}
			}
		}

		public void removeFeature(Str name)
		{
			var feature = myFeaturesByName.GetValue(name);
			if (feature != null)
				removeFeature(feature);
		}

		public void removeFeature(FeatureBase feature)
		{
			// Walks backwards so that RemoveAt does not shift the next element past the index.
			// Every occurrence of the same instance is removed.
			for (int i = myFeatures.Count - 1; i >= 0; --i)
				if (myFeatures[i] == feature)
					myFeatures.RemoveAt(i);

			myFeaturesByName.Remove(feature.getName());
		}

		public void addFeature(FeatureBase feature)
		{
			// Removing this instance first means that adding it again does not put it in the list
			// twice.
			removeFeature(feature);
			myFeatures.Add(feature);
			myFeaturesByName.Put(feature.getName(), feature);
		}

		public List<FeatureBase> getFeatures()
		{
			return myFeatures;
		}

		public void serialize(JsonSerializer serializer)
		{

		}

		/// <summary>
		/// Features are bound first, then the entity is registered under the role so that
		/// getEntitiesWithRole can return it, and then the hook runs.
		/// </summary>
		public void bind(Entity entity)
		{
			for (int i = 0; i < myFeatures.Count; i++)
				myFeatures[i].bind(entity);

			Globals.Descriptors._addRole(myRole, entity);

			// The click listener is only installed when a bind hook is set.
			if (GameObjectDescriptorManager.bindHook != null)
			{
				GameObjectDescriptorManager.bindHook(entity, this);
			
				// hack: god should provide some way of binding to game events, not the entity
				MeshAnimation av = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
				if (av != null)
				{
					// On a left click, an EntityClickEvent always fires. ActionEvents follow for a
					// non-empty object type and for a non-empty bound name: bound name "Door"
					// gives "buttonClick:EntityWithName_Door".
					av.Animator.addLBClickListener(() =>
					{
						Globals.Events.fireEvent(new EntityClickEvent(entity));

						SerializerReference elButton = entity.GetComponentById<SerializerReference>(SerializerReference.TypeId);
						if (elButton != null && !Str.isNullOrEmpty(elButton.Serializer.getObjectType()))
							Globals.Events.fireEvent(new ActionEvent("buttonClick:EntityWithType_" + elButton.Serializer.getObjectType()));
						
						NameBinding elButtonNamed = entity.GetComponentById<NameBinding>(NameBinding.TypeId);
						if (elButtonNamed != null && !Str.isNullOrEmpty(elButtonNamed.BoundName))
							Globals.Events.fireEvent(new ActionEvent("buttonClick:EntityWithName_" + elButtonNamed.BoundName));
					});
				}
			}
		}

		public void unbind(Entity entity)
		{
			// This compares references, not text. Only the exact SystemStrings.str_unbinded
			// instance stored under the binding key counts as already unbound.
			if (entity == null || (object)(EntityUtils.getObjectFromBlackboard(entity, myBindingKey) as Str) == (object)SystemStrings.str_unbinded)
				return;

			// The hook runs before the features are unbound, mirroring bind, where it ran after
			// them.
			if (GameObjectDescriptorManager.unbindHook != null)
				GameObjectDescriptorManager.unbindHook(entity, this);

			for (int i = 0; i < myFeatures.Count; i++)
				myFeatures[i].unbind(entity);

			Globals.Descriptors._removeRole(myRole, entity);
		}
		
	}
}
