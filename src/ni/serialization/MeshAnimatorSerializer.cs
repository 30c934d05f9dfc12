/*
 * Converts mesh-animator scene entities to and from JSON. A serializer is built from a resource
 * name or from a JSON object. createEntity then instantiates the animator from AnimatorRegistry,
 * attaches the needed components and applies the settings given at construction. unSerialize
 * afterwards loads per-instance values from JSON onto that entity, and serialize writes them back,
 * mostly only where they differ from defaults. Scale and angles are stored relative to the
 * per-name TransformData: multiplied or added on load, divided or subtracted on save.
 */
namespace ni.serialization
{
	using System;
	using AppGlobals;
	using EditorFactories;
	using ni.animation;
	using ni.animation.mesh;
	using App.Data;
	using App.Caching;
	using App.Collections;
	using AnimationEditor;
	using Events;
	using ni.events;
	using ni.game.based;
	using ni.game.logic;
	using ni.utils;
	using ni.utils.math;
	using ni.utils.str;
	using UnityEngine;
	using Entity = Events.Entity;

	public class MeshAnimatorSerializer : CommonSerializer
	{
		public MeshAnimatorSerializer(Str meshAnimatorObjectName)
		{
			myMeshAnimatorObjectName = meshAnimatorObjectName;
		}

		public MeshAnimatorSerializer(Str meshAnimatorObjectName, Str sequenceName)
		{
			myMeshAnimatorObjectName = meshAnimatorObjectName;
			mySequenceName = sequenceName;
		}

		public MeshAnimatorSerializer(Str meshAnimatorObjectName, Str sequenceName, int layerNumber)
		{
			myMeshAnimatorObjectName = meshAnimatorObjectName;
			mySequenceName = sequenceName;
			myLayerNumber = layerNumber;
		}

		/// <summary>
		/// Reads the fields that createEntity applies later. This is the only constructor that sets
		/// myForceSwitchingSequence, so only JSON-built instances force the sequence switch.
		/// </summary>
		public MeshAnimatorSerializer(JsonSerializer serializer)
		{
			myMeshAnimatorObjectName = serializer.getStr("name");
			myMeshAnimatorObjectNameLocale = serializer.getStr("name.locale");

			mySequenceName = serializer.getStr("sequenceName");

			myForceSwitchingSequence = true;

			myLayerNumber = serializer.getInt("layerNumber", 0);

			mySequenceFps = serializer.getInt("fps", 0);

			// The default 6 matches serialize, which omits the camera key when the index is 6.
			myCameraIndex = serializer.getInt("camera", 6);

			myUseAlphaWithCollider = serializer.getBool("useAlphaWithCollider", true);

			myEnableAtRuntime = serializer.getBool("enableAtRuntime", true);

			myStopAnimation = serializer.getBool("stopAnimation", false);

			myUseTiling = serializer.getBool("useTiling", false);
			
			myTilingScaleX = serializer.getFloat("tilingScaleX", 1);

			myTilingScaleY = serializer.getFloat("tilingScaleY", 1);
		}

		public MeshAnimator getMeshAnimator()
		{
			return myMeshAnimator;
		}

		/// <summary>
		/// Requires createEntity to have run, since every component read here must already be
		/// attached to myEntity.
		/// </summary>
		override public void unSerialize(JsonSerializer serializer)
		{
			base.unSerialize(serializer);

			MeshAnimation animatorComponent = myEntity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);

			Str name = serializer.getStr("name");

			myMeshAnimator = animatorComponent.Animator;

			// A sequence name rejected with ModuleConfigException falls back to the animator's
			// default sequence, without forcing.
			try { myMeshAnimator.setSequence(serializer.getStr("sequenceName"), myForceSwitchingSequence); }
			catch (ModuleConfigException) { myMeshAnimator.setSequence(myMeshAnimator.getDefaultSequence(), false); }

			// -1 stands for a missing key, so an absent fps leaves the rate chosen by setSequence.
			int serializedFps = serializer.getInt("fps", -1);

			if (serializedFps > -1)
			{
				myMeshAnimator.setCurrentSequenceFPS(serializedFps);
			}

			int serializedCameraIndex = serializer.getInt("camera", 6);

			myMeshAnimator.setCameraIndex(serializedCameraIndex);

			// Defaults of 0, 0, 0 and 100 are the values serialize leaves out, so a missing key
			// restores the unmodified colour.
			float serializedHue = NumericConversions.IntToFloat(serializer.getInt("hue", 0));

			float serializedSaturation = NumericConversions.PercentToFloat(serializer.getInt("saturation", 0));

			float serializedLightness = NumericConversions.HundredthsToFloat(serializer.getInt("lightness", 0));

			float serializedAlpha = NumericConversions.CentsToFloat(serializer.getInt("alpha", 100));

			RendererHolder rendererHolder = myMeshAnimator.RendererHolder;

			rendererHolder.setHSBA(new Vector4(serializedHue, serializedSaturation, serializedLightness, serializedAlpha));

			// Tint defaults 1, 1, 1, 0 mirror the values serialize omits.
			float serializedRedTint = serializer.getFloat("redTint", 1.0f);

			float serializedGreenTint = serializer.getFloat("greenTint", 1.0f);

			float serializedBlueTint = serializer.getFloat("blueTint", 1.0f);

			float serializedAlphaTint = serializer.getFloat("alphaTint", 0.0f);

			rendererHolder.setRGBT(new Vector4(serializedRedTint, serializedGreenTint, serializedBlueTint, serializedAlphaTint));

			NameBinding nameComponent = myEntity.GetComponentById<NameBinding>(NameBinding.TypeId);

			nameComponent.SetEntityName(myEntity, serializer.getStr("nameComponentData"));
			nameComponent.PendingName = serializer.getStr("name.locale");

			// Copies the registry scale for this object type onto the label component before
			// labels are added.
			setObjectSelectorScale();

			GroupMembership labelComponent = myEntity.GetComponentById<GroupMembership>(GroupMembership.TypeId);

			// Labels are stored joined by ';'. Empty pieces are skipped, so "a;;b" adds a and b.
			Str[] labels = serializer.getStr("labelComponentData").split(';');

			foreach (Str label in labels)
			{
				if (Str.isNullOrEmpty(label))
				{
					continue;
				}

				labelComponent.AddToGroup(myEntity, label);
			}

			ResetCounter layerComponent = myEntity.GetComponentById<ResetCounter>(ResetCounter.TypeId);

			layerComponent.Value = serializer.getInt("layerNumber", 0);

			TransformController rotationAndTranslationComponent = myEntity.GetComponentById<TransformController>(TransformController.TypeId);

			rotationAndTranslationComponent.PositionX = serializer.getFloat("x", 0);
			rotationAndTranslationComponent.PositionY = serializer.getFloat("y", 0);

			// A stored scaleX of 2 with a base ScaleX of 0.5 yields 1.0. A stored 0 makes the
			// product 0, and the base scale is then used alone.
			TransformData xzScale = TransformController.GetOrCreateTransformData(name);

			float serializedXScale = serializer.getFloat("scaleX", 1) * xzScale.ScaleX;

			if (serializedXScale == 0)
			{
				serializedXScale = xzScale.ScaleX;
			}

			float serializedYScale = serializer.getFloat("scaleY", 1) * xzScale.ScaleY;

			if (serializedYScale == 0)
			{
				serializedYScale = xzScale.ScaleY;
			}

			rotationAndTranslationComponent.SetScale(
				serializedXScale,
				serializedYScale);

			// Stored angles are offsets from the per-name base angles, added back here.
			rotationAndTranslationComponent.SetZRotation(serializer.getFloat("angle", 0) + xzScale.Angle);
			
			rotationAndTranslationComponent.SetYRotation(serializer.getFloat("xzAngle", 0) + xzScale.XzAngle);

			bool serializedUseAlphaWithCollider = serializer.getBool("useAlphaWithCollider", true);

			myMeshAnimator.useAlphaWithCollider = serializedUseAlphaWithCollider;

			bool serializedEnableAtRuntime = serializer.getBool("enableAtRuntime", true);

			myMeshAnimator.enableAtRuntime = serializedEnableAtRuntime;

			bool serializedStopAnimation = serializer.getBool("stopAnimation", false);

			myMeshAnimator.stopAnimation = serializedStopAnimation;

			if (serializedStopAnimation)
			{
				animatorComponent.Animator.stop(null);
			}

			// Reapplies the computed scale to the animator's transform data before tiling. The
			// cast throws InvalidCastException if the animator is not a MeshAnimatorImpl.
			if (serializer.getBool("useTiling", false) == true)
			{
				float serializedTilingX = serializer.getFloat("tilingScaleX", 1);
			
				float serializedTilingY = serializer.getFloat("tilingScaleY", 1);

				animatorComponent.Animator.TransformDataComponent.SetScale(serializedXScale, serializedYScale);

				((MeshAnimatorImpl)animatorComponent.Animator).tiling(serializedTilingX, serializedTilingY);
			}

			unSerializeDots(serializer);
		}

		/// <summary>
		/// Looks up the selector registry entry by the object type of the serializer stored on the
		/// entity, and copies its ScaleX and ScaleY onto the GroupMembership component.
		/// </summary>
		void setObjectSelectorScale()
        {
			SerializerReference selectorReference = myEntity.GetComponentById<SerializerReference>(SerializerReference.TypeId);

			Str objectType = selectorReference.Serializer.getObjectType();

			GroupMembership labelComponent = myEntity.GetComponentById<GroupMembership>(GroupMembership.TypeId);

			ObjectSelectorRegistryItem registeredObject = ObjectSelector.getObjectSelectorRegistryItem(objectType);

			labelComponent.SetScaleX(registeredObject.ScaleX);

			labelComponent.SetScaleY(registeredObject.ScaleY);
		}

		/// <summary>
		/// type, name and layerNumber are always written. Other keys appear only when their value
		/// differs from the default unSerialize assumes, so a round trip restores the same state.
		/// </summary>
		override public void serialize(JsonSerializer serializer)
		{
			base.serialize(serializer);

			ResetCounter layerComponent = myEntity.GetComponentById<ResetCounter>(ResetCounter.TypeId);

			MeshAnimation animatorComponent = myEntity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);

			TransformController translationScaleAndRotationComponent = myEntity.GetComponentById<TransformController>(TransformController.TypeId);

			NameBinding nameComponent = myEntity.GetComponentById<NameBinding>(NameBinding.TypeId);

			MeshAnimator meshAnimator = animatorComponent.Animator;

			Str name = meshAnimator.getName();

			serializer.add("type", meshAnimator.getAnimatorType());

			serializer.add("name", name);

			if (!Str.isNullOrEmpty(nameComponent.BoundName))
			{
				serializer.add("nameComponentData", nameComponent.BoundName.String);
			}

			if (!Str.isNullOrEmpty(nameComponent.PendingName))
			{
				serializer.add("name.locale", nameComponent.PendingName.String);
			}

			GroupMembership labelComponent = myEntity.GetComponentById<GroupMembership>(GroupMembership.TypeId);

			string labels = string.Empty;

			var allLabels = labelComponent.Names;

			// Joins labels with ';' and no trailing separator: ["a", "b"] becomes "a;b". An empty
			// list omits the key.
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

			serializer.add("sequenceName", meshAnimator.getCurrentSequenceName(false));

			int currentSequenceFPS = meshAnimator.getCurrentSequenceFPS();
			
			int fpsFromRegistry = AnimatorRegistry.getFPSFromRegistry(meshAnimator.getName().String, meshAnimator.getCurrentSequenceName(false).String);

			// A registry result of -1 means there is no entry. With an entry of 24 and a current
			// 24, fps is omitted. A current 24 with no entry is written.
			if ((fpsFromRegistry != -1 && currentSequenceFPS != fpsFromRegistry) ||
				(fpsFromRegistry == -1 && currentSequenceFPS != 30)) // 30 is default in meshanimator
			{
				serializer.add("fps", meshAnimator.getCurrentSequenceFPS());
			}

			if (meshAnimator.getCameraIndex() != 6)
			{
				serializer.add("camera", meshAnimator.getCameraIndex());
			}
			
			serializer.add("layerNumber", layerComponent.Value);

			// Positions are passed through roundXdigits(2) and written only when the result is
			// nonzero.
			float serializedX = translationScaleAndRotationComponent.PositionX.roundXdigits(2);

			if (serializedX != 0)
			{
				serializer.add("x", serializedX);
			}

			float serializedY = translationScaleAndRotationComponent.PositionY.roundXdigits(2);

			if (serializedY != 0)
			{
				serializer.add("y", serializedY);
			}

			TransformData xzscale = TransformController.GetOrCreateTransformData(name);

			// Inverse of the multiply in unSerialize: an actual 1.0 over a base of 0.5 is stored
			// as 2.
			float serializedScaleX = translationScaleAndRotationComponent.GetScaleX() / xzscale.ScaleX;

			if (serializedScaleX != 1f)
			{
				serializer.add("scaleX", serializedScaleX);
			}

			float serializedScaleY = translationScaleAndRotationComponent.GetScaleY() / xzscale.ScaleY;

			if (serializedScaleY != 1f)
			{
				serializer.add("scaleY", serializedScaleY);
			}

			float serializedAngle = translationScaleAndRotationComponent.GetZRotation() - xzscale.Angle;

			if (serializedAngle != 0f)
			{
				serializer.add("angle", serializedAngle);
			}

			float serializedXZAngle = translationScaleAndRotationComponent.GetYRotation() - xzscale.XzAngle;

			if (serializedXZAngle != 0)
			{
				serializer.add("xzAngle", serializedXZAngle);
			}

			if (!meshAnimator.useAlphaWithCollider)
			{
				serializer.add("useAlphaWithCollider", false);
			}

			if (!meshAnimator.enableAtRuntime)
			{
				serializer.add("enableAtRuntime", false);
			}

			if (meshAnimator.stopAnimation)
			{
				serializer.add("stopAnimation", true);
			}

			Vector4 serializedHSBA = meshAnimator.RendererHolder.getHSBA();

			if (serializedHSBA.x != 0)
			{
				serializer.add("hue", NumericConversions.RoundToInt(serializedHSBA.x));
			}

			if (serializedHSBA.y != 0)
			{
				serializer.add("saturation", NumericConversions.RoundPercentToInt(serializedHSBA.y));
			}

			if (serializedHSBA.z != 0)
			{
				serializer.add("lightness", NumericConversions.RoundHundredthsToInt(serializedHSBA.z));
			}

			// Alpha is written only when below 1, matching the default of 100 used on load.
			if (serializedHSBA.w < 1)
			{
				serializer.add("alpha", NumericConversions.RoundCentsToInt(serializedHSBA.w));
			}

			Vector4 rgbtVector = meshAnimator.RendererHolder.getRGBT();

			if (rgbtVector.x != 1f)
			{
				serializer.add("redTint", rgbtVector.x);
			}

			if (rgbtVector.y != 1f)
			{
				serializer.add("greenTint", rgbtVector.y);
			}

			if (rgbtVector.z != 1f)
			{
				serializer.add("blueTint", rgbtVector.z);
			}

			if (rgbtVector.w != 0f)
			{
				serializer.add("alphaTint", rgbtVector.w);
			}

			// The as-cast lets animators of other types skip tiling instead of throwing. Tiling
			// scales of 1 are left out.
			MeshAnimatorImpl meshAnimatorImpl = animatorComponent.Animator as MeshAnimatorImpl;

			if (meshAnimatorImpl != null && meshAnimatorImpl.RendererHolder.isTiled() == true)
			{
				serializer.add("useTiling", true);
			
				float tilingX = (animatorComponent.Animator as MeshAnimatorImpl).getTilingScaleX();

				float tilingY = (animatorComponent.Animator as MeshAnimatorImpl).getTilingScaleY();

				if (tilingX != 1)
				{
					serializer.add("tilingScaleX", tilingX);
				}

				if (tilingY != 1)
				{
					serializer.add("tilingScaleY", tilingY);
				}
			}

			serializeDots(serializer);
		}

		override public CommonSerializer create()
		{
			return new MeshAnimatorSerializer(myMeshAnimatorObjectName);
		}

		/// <summary>
		/// The entity parameter is not used. The entity comes from the animator created from the
		/// registry resource, and DotRegistry and MeshAnimation are attached before any lookup of
		/// them.
		/// </summary>
		override public Entity createEntity(Entity entity = null)
		{
			myMeshAnimator = AnimatorRegistry.createFromResource(myMeshAnimatorObjectName, true, false);

			base.createEntity(myMeshAnimator.getEntity());

			myEntity.AddComponent(Globals.Text.CreateComponent<DotRegistry>()).AddComponent(Globals.Text.CreateComponent<MeshAnimation>());

			TransformController translationScaleAndRotationComponent = myEntity.GetComponentById<TransformController>(TransformController.TypeId);

			translationScaleAndRotationComponent.BaseObject = myMeshAnimator;

			translationScaleAndRotationComponent.Enabled = true;

			NameBinding nameComponent = myEntity.GetComponentById<NameBinding>(NameBinding.TypeId);

			nameComponent.DefaultName = myMeshAnimatorObjectName;
			nameComponent.PendingName = myMeshAnimatorObjectNameLocale;

			ResetCounter layerComponent = myEntity.GetComponentById<ResetCounter>(ResetCounter.TypeId);

			layerComponent.Value = myLayerNumber;

			DotRegistry dotRegistry = myEntity.GetComponentById<DotRegistry>(Globals.Text.GetTypeId<DotRegistry>());

			// Clears the dot registry before adding the global dots, so only global dots exist
			// until unSerializeDots runs.
			dotRegistry.Reset();

			addGlobalDots();

			FlagData flagData = myEntity.GetComponentById<FlagData>(FlagData.TypeId);

			flagData.Flag = true;

			MeshAnimation animatorComponent = myEntity.GetComponentById<MeshAnimation>(Globals.Text.GetTypeId<MeshAnimation>());

			animatorComponent.Animator = myMeshAnimator;

			RendererReference rendererHolderComponent = myEntity.GetComponentById<RendererReference>(RendererReference.TypeId);

			rendererHolderComponent.Renderer = animatorComponent.Animator.RendererHolder;
			
			myMeshAnimator._sys_transform.position = new Vector3(0, 0, 0.001f);

			// Without a sequence name the default sequence is used. With one, a
			// ModuleConfigException falls back to the default, as in unSerialize.
			if (!Str.isNullOrEmpty(mySequenceName))
			{
				// Det kan vara en resurs som inte funnits nån gång i framtiden; "SE_atljus_full.webp"
				// t.ex. så

				try { myMeshAnimator.setSequence(mySequenceName, myForceSwitchingSequence); }
				catch (ModuleConfigException) { myMeshAnimator.setSequence(myMeshAnimator.getDefaultSequence(), false); }
			}
			else
			{
				myMeshAnimator.setSequence(myMeshAnimator.getDefaultSequence(), false);
			}

			myMeshAnimator.setCameraIndex(myCameraIndex);
			
			// Only a positive fps overrides the sequence rate; 0 means not given.
			if (mySequenceFps > 0)
			{
				myMeshAnimator.setCurrentSequenceFPS(mySequenceFps);
			}

			myMeshAnimator.useAlphaWithCollider = myUseAlphaWithCollider;
			myMeshAnimator.enableAtRuntime = myEnableAtRuntime;
			// The animator stays enabled while Globals.IsPaused() is true, even when
			// enableAtRuntime is false.
			myMeshAnimator.setEnabled(Globals.IsPaused() || myEnableAtRuntime);

			myMeshAnimator.stopAnimation = myStopAnimation;
			
			if (myStopAnimation)
			{
				myMeshAnimator.stop(null);
			}
			else
			{
				myMeshAnimator.play();
			}

			// Starts the fresh entity at the per-name base scale and angles. unSerialize later
			// combines stored relative values with the same base.
			TransformData xzScale = TransformController.GetOrCreateTransformData(myMeshAnimatorObjectName);

			float serializedScaleX = xzScale.ScaleX;

			float serializedScaleY = xzScale.ScaleY;

			translationScaleAndRotationComponent.SetScaleX(serializedScaleX);
			translationScaleAndRotationComponent.SetScaleY(serializedScaleY);
			
			translationScaleAndRotationComponent.SetZRotation(xzScale.Angle);
			translationScaleAndRotationComponent.SetYRotation(xzScale.XzAngle);

			translationScaleAndRotationComponent.ApplyTransform();

			if (myUseTiling == true)
			{
				((MeshAnimatorImpl)myMeshAnimator).tiling(myTilingScaleX, myTilingScaleY);
			}

			// Hover callbacks record this entity in ServiceLocator on entering and on leaving.
			myMeshAnimator.addOnHoverEnterDelegate(new VoidCallback(() => { ServiceLocator.HoverEnteredEntity = myEntity; }));

			myMeshAnimator.addOnHoverLeaveDelegate(new VoidCallback(() => { ServiceLocator.HoverLeftEntity = myEntity; }));

			setObjectSelectorScale();

			return myEntity;
		}

		override public void setClickDelegate(VoidCallback clickDelegate)
		{
			MeshAnimation animatorComponent = myEntity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
			
			MeshAnimator meshAnimator = animatorComponent.Animator;

			meshAnimator.setLBClickListener(clickDelegate);
		}
		
		/// <summary>
		/// Builds CRLF-separated info lines. CR and LF are stripped from the sequence name so it
		/// stays on its own line.
		/// </summary>
		override public string getInfo()
		{
			ResetCounter layerComponent = myEntity.GetComponentById<ResetCounter>(ResetCounter.TypeId);
			
			MeshAnimation animatorComponent = myEntity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);

			MeshAnimator meshAnimator = animatorComponent.Animator;

			string res = getObjectType().String + "\r\n";
			res += "layer: " + layerComponent.Value + "\r\n";
			res += "sequence: " + meshAnimator.getCurrentSequenceName(false).replace("\n", string.Empty).replace("\r", string.Empty) + "\r\n";

			NameBinding nameComponent = myEntity.GetComponentById<NameBinding>(NameBinding.TypeId);

			if (!Str.isNullOrEmpty(nameComponent.BoundName))
			{
				res += "name: " + nameComponent.BoundName + "\r\n";
			}
			
			return res;
		}
		
		/// <summary>
		/// Set in createEntity and reassigned from the MeshAnimation component in unSerialize.
		/// </summary>
		MeshAnimator myMeshAnimator;

		readonly Str myMeshAnimatorObjectName;

		readonly Str mySequenceName;

		int mySequenceFps;
		
		int myLayerNumber;

		bool myStopAnimation;

		bool myUseTiling;

		float myTilingScaleX;
		
		float myTilingScaleY;

		bool myForceSwitchingSequence;
		
		readonly Str myMeshAnimatorObjectNameLocale = Str.Empty;

		int myCameraIndex = 6;
		
		bool myUseAlphaWithCollider = true;
		
		bool myEnableAtRuntime = true;
	}
}
