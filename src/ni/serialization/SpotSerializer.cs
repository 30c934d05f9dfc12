/*
 * Converts spot entities to and from JSON. createEntity builds a Spot object, attaches DotRegistry
 * and SpotReference, and sets the spot up with the constructor's type. It gives the entity the
 * default name "spot" and wires hover events. unSerialize then loads the type, name, labels,
 * position and dots. serialize writes them back, with type always "spot" and position always
 * present.
 */
namespace ni.serialization
{
	using AppGlobals;
	using App.Collections;
	using App.Data;
	using Events;
	using ni.events;
	using ni.game.based;
	using ni.utils;
	using ni.utils.debug;
	using ni.utils.math;
	using ni.utils.str;
	using UnityEngine;

	public class SpotSerializer : CommonSerializer
	{
		public SpotSerializer(int type)
		{
			myType = type;
		}

		/// <summary>
		/// Requires createEntity to have run so the SpotReference and transform components exist.
		/// "t" overwrites the spot's type, defaulting to 0.
		/// </summary>
		override public void unSerialize(JsonSerializer serializer)
		{
			base.unSerialize(serializer);

			SpotReference spotComponent = myEntity.GetComponentById<SpotReference>(SpotReference.TypeId);

			spotComponent.Spot.myType = serializer.getInt("t", 0);
			
			TransformController rotationAndTranslationComponent = myEntity.GetComponentById<TransformController>(TransformController.TypeId);

			NameBinding nameComponent = myEntity.GetComponentById<NameBinding>(NameBinding.TypeId);

			nameComponent.SetEntityName(myEntity, serializer.getStr("nameComponentData"));

			GroupMembership labelComponent = myEntity.GetComponentById<GroupMembership>(GroupMembership.TypeId);

			// Each ';'-separated piece, including empty ones, is passed to AddToGroup.
			Str[] labels = serializer.getStr("labelComponentData").split(';');
			
			for (int i = 0; i < labels.Length; i++)
			{
				labelComponent.AddToGroup(myEntity, labels[i]);
			}

			rotationAndTranslationComponent.PositionX = serializer.getFloat("x", 0);
			rotationAndTranslationComponent.PositionY = serializer.getFloat("y", 0);

			unSerializeDots(serializer);
		}

		/// <summary>
		/// Unlike the mesh serializer, t, x and y are always written; x and y go through
		/// roundXdigits(2).
		/// </summary>
		override public void serialize(JsonSerializer serializer)
		{
			base.serialize(serializer);

			SpotReference spotComponent = myEntity.GetComponentById<SpotReference>(SpotReference.TypeId);

			TransformController translationScaleAndRotationComponent = myEntity.GetComponentById<TransformController>(TransformController.TypeId);

			serializer.add("type", "spot");

			serializer.add("t", spotComponent.Spot.myType);

			NameBinding nameComponent = myEntity.GetComponentById<NameBinding>(NameBinding.TypeId);

			if (!Str.isNullOrEmpty(nameComponent.BoundName))
			{
				serializer.add("nameComponentData", nameComponent.BoundName.String);
			}

			GroupMembership labelComponent = myEntity.GetComponentById<GroupMembership>(GroupMembership.TypeId);
			
			string labels = string.Empty;

			var allLabels = labelComponent.Names;

			for (int i = 0; i < allLabels.Count; i++)
			{
				if (i == allLabels.Count - 1)
				{
					labels += allLabels[i].String;
				}
				else
				{
					labels += allLabels[i].String + ";";
				}
			}

			if (!string.IsNullOrEmpty(labels))
			{
				serializer.add("labelComponentData", labels);
			}

			serializer.add("x", translationScaleAndRotationComponent.PositionX.roundXdigits(2));
			serializer.add("y", translationScaleAndRotationComponent.PositionY.roundXdigits(2));

			serializeDots(serializer);
		}

		/// <summary>
		/// The copy keeps only the constructor type, not any type loaded from JSON.
		/// </summary>
		override public CommonSerializer create()
		{
			return new SpotSerializer(myType);
		}

		/// <summary>
		/// The entity parameter is not used. The spot's own entity gets DotRegistry and
		/// SpotReference attached before they are looked up.
		/// </summary>
		override public Entity createEntity(Entity anEntity = null)
		{
			Spot spotObject = BaseObject.createObject<Spot>(null, true);

			Entity entity = base.createEntity(spotObject.getEntity());

			entity.AddComponent(Globals.Text.CreateComponent<DotRegistry>()).AddComponent(Globals.Text.CreateComponent<SpotReference>());

			SpotReference spotComponent = entity.GetComponentById<SpotReference>(Globals.Text.GetTypeId<SpotReference>());

			spotComponent.Spot = spotObject;

			spotComponent.Spot.setup(0.24f, Globals.IsPaused());

			spotComponent.Spot.setType(myType);

			DotRegistry dotRegistry = myEntity.GetComponentById<DotRegistry>(Globals.Text.GetTypeId<DotRegistry>());
				
			dotRegistry.Reset();
			
			addGlobalDots();

			NameBinding nameComponent = myEntity.GetComponentById<NameBinding>(NameBinding.TypeId);

			nameComponent.DefaultName = Str.create("spot");

			// When Globals.IsPaused() is false, the spot mesh is hidden. In debug mode it is
			// instead drawn white at 0.15 alpha, with visibility taken from DebugConfig
			// "ShowSpotsInPlayMode" (default true).
			if (!Globals.IsPaused())
			{
				MeshRenderer meshRenderer = spotComponent.Spot.GetComponent<MeshRenderer>();
				
				if (GameSettings.DebugMode())
				{
					Color color = Color.white;

					color.a = 0.15f;

					meshRenderer.material.color = color;

					meshRenderer.enabled = DebugConfig.getBool("ShowSpotsInPlayMode", true);
				}
				else
				{
					meshRenderer.enabled = false;
				}
			}

			TransformController rotationAndTranslationComponent = myEntity.GetComponentById<TransformController>(TransformController.TypeId);

			rotationAndTranslationComponent.BaseObject = spotComponent.Spot;

			rotationAndTranslationComponent.Enabled = true;

			spotComponent.Spot.transform.position = new Vector3(0.00f, 0.00f, 0.001f);
			
			// Hover changes are announced as EntityHoverEnterEvent and EntityHoverLeaveEvent on
			// Globals.Events.
			spotComponent.Spot.addOnHoverEnterDelegate(new VoidCallback(()=> 
			{
				Globals.Events.fireEvent<EntityHoverEnterEvent>(new EntityHoverEnterEvent(myEntity));
			}));

			spotComponent.Spot.addOnHoverLeaveDelegate(new VoidCallback(() =>
			{
				Globals.Events.fireEvent<EntityHoverLeaveEvent>(new EntityHoverLeaveEvent(myEntity));
			}));


			return entity;
		}

		/// <summary>
		/// Stores the callback on the Spot, which must already be attached through SpotReference.
		/// </summary>
		override public void setClickDelegate(VoidCallback clickDelegate)
		{
			SpotReference spotComponent = myEntity.GetComponentById<SpotReference>(SpotReference.TypeId);

			spotComponent.Spot.myClickDelegate = clickDelegate;
		}

		/// <summary>
		/// Reports the constructor type from myType, not a value loaded from "t".
		/// </summary>
		override public string getInfo()
		{
			ResetCounter layerComponent = myEntity.GetComponentById<ResetCounter>(ResetCounter.TypeId);

			string res = getObjectType().String + "\r\n";
			res += "layer: " + layerComponent.Value + "\r\n";
			res += "type: " + myType + "\r\n";
			
			NameBinding nameComponent = myEntity.GetComponentById<NameBinding>(NameBinding.TypeId);

			if (!Str.isNullOrEmpty(nameComponent.BoundName))
			{
				res += "name: " + nameComponent.BoundName + "\r\n";
			}

			return res;
		}

		/// <summary>
		/// Set once by the constructor. unSerialize changes only the Spot's own type.
		/// </summary>
		readonly int myType;
	}
}
