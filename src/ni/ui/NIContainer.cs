/*
 * Sprite container with a collider that follows the window size: onCreated attaches the collider
 * from a virtual factory and registers for updates, and each applyModifications resizes the
 * collider to the current window width and height.
 */
using UnityEngine;
using ni.game.based;
using ni.manuscript;
using ni.serialization;
using ni.utils.math;
using ni.events;
using ni.utils.str;
using App.Math;
using App.Caching;
using EditorFactories;
using App.Collections;

namespace ni.ui
{
	public class NIContainer : SpriteObject {
		public float myColliderWidth = 1;
		public float myColliderHeight = 1;

		protected override void onCreated() {
			base.onCreated();
			setCollider(createColliderFabric());
			registerForUpdates();
		}

		/// <summary>
		/// Subclasses override this to supply another collider; the default reuses or adds a
		/// BoxCollider.
		/// </summary>
		protected virtual Collider createColliderFabric() 
		{
			return TransformUtils.GetOrAddComponent<BoxCollider>(this);
		}

		public override void serialize(JsonSerializer serializer) 
		{
			base.serialize(serializer);
			// Sizes of 1 are left out because loading falls back to 1.
			if (!NIMathUtils.equal(myColliderWidth, 1))
				serializer.add("myColliderWidth", myColliderWidth);
			if (!NIMathUtils.equal(myColliderHeight, 1))
				serializer.add("myColliderHeight", myColliderHeight);
		}

		protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
		{
			base._unSerializeImpl(serializer, false);
			// A myWindowWidth key takes precedence over myColliderWidth. Because the base call
			// runs with false, onCreated is called once, at the end.
			myColliderWidth = serializer.getFloat("myWindowWidth", serializer.getFloat("myColliderWidth", 1));
			setControlWidth(myColliderWidth);
			myColliderHeight = serializer.getFloat("myWindowHeight", serializer.getFloat("myColliderHeight", 1));
			setControlHeight(myColliderHeight);
			if (callOnCreate) {
				onCreated();
			}
		}

		protected override void onApplyModifications() {
			setColliderSize(getWindowWidth(), getWindowHeight());
		}

        public void _editor_initialize_NIContainer() {
            this.explicitOnCreated();
        }
	}
}
