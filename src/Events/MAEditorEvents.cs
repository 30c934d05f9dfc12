/*
 * Event types the editor UI fires on the global event bus. The toolbar fires
 * ObjectCategoryChangedEvent when an object is selected and NewObjectRequestedEvent from its
 * new-object button. Each event holds only what its constructor stores.
 */
using ni.animation.mesh;
using UnityEngine;
using ni.events;
using ni.game.based.ui;
using ni.utils.str;

namespace Events {
	public class ObjectCategoryChangedEvent : AbstractEvent {
		public Str Category;
		public bool IsLibraryMode;

		public ObjectCategoryChangedEvent(Str category, bool isLibraryMode) {
			Category = category;
			IsLibraryMode = isLibraryMode;
		}
	}
	public class MeshAnimatorAttachedEvent : AbstractEvent {
		public global::App.Caching.Entity Target;
		public MeshAnimatorImpl Animator;

		public MeshAnimatorAttachedEvent(global::App.Caching.Entity target, MeshAnimatorImpl animator) {
			Target = target;
			Animator = animator;
		}
	}
	public class NewObjectRequestedEvent : AbstractEvent {
		/// <summary>
		/// Readonly, unlike the other events' fields.
		/// </summary>
		public readonly Str ObjectName;

		public NewObjectRequestedEvent(Str objectName) {
			ObjectName = objectName;
		}
	}
}
