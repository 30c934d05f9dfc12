using ni.animation;
using ni.animation.mesh;
using ni.game.based;
using ni.game.based.ui;
using ni.utils.str;
using UnityEngine;

#pragma warning disable IDE1006

namespace EditorPanels
{
	/// <summary>
	/// DropdownList with animator and spot previews on its buttons
	/// </summary>
	public class PreviewDropdownList : NIDropDownList
	{
		/// <summary>
		/// Loaded preview keys (<see cref="AnimatorRegistry"/> key or spot name)
		/// </summary>
		private System.Collections.Generic.List<Str> loadedKeys;

		/// <summary>
		/// Loaded preview objects
		/// </summary>
		private System.Collections.Generic.List<BaseObject> loadedPreviews;




		public PreviewDropdownList() {}

		protected override void onCreated()
		{
			base.onCreated();
			// Reads the button count after base.onCreated. Each list gets one slot per button,
			// filled with Str.Empty and null, so button indexes can be used directly.
			this.loadedKeys = new System.Collections.Generic.List<Str>(this.myDropdownListButtons.Count);
			this.loadedPreviews = new System.Collections.Generic.List<BaseObject>(this.myDropdownListButtons.Count);
			for (var i = 0;i < this.myDropdownListButtons.Count;i++)
			{
				this.loadedKeys.Add(Str.Empty);
				this.loadedPreviews.Add(null);
			}
		}

		/// <summary>
		/// Loads/sets/displays animator to this dropdownlist
		/// </summary>
		/// <param name="buttonIndex">This dropdownlist button index</param>
		/// <param name="animatorFileName">Animator file name (<see cref="AnimatorRegistry"/> key)</param>
		/// <param name="bounds">Container bounds</param>
		public void SetMeshPreview(int buttonIndex, Str animatorFileName, Vector2 bounds)
		{
			// Nothing is rebuilt while the key is unchanged; a new key destroys the old preview
			// first.
			if (!this.loadedKeys[buttonIndex].Equals(animatorFileName))
			{
				if (this.loadedPreviews[buttonIndex] != null) this.loadedPreviews[buttonIndex].destroy();
				// The key is stored before the placeholder check, so a missing placeholder makes
				// repeat calls with this name do nothing.
				this.loadedKeys[buttonIndex] = animatorFileName;
				var placeholder = this.myDropdownListButtons[buttonIndex].getChildByName<DisplayObject>("MeshPlaceHolder");
				if (placeholder != null)
				{
					var animator = AnimatorRegistry.createFromResource(animatorFileName, false, false);
					animator.setSequence(animator.getDefaultSequence());
					placeholder.addChild(animator, default(Vector3));
					var aabb = animator.getAABB();
					// Spline animators use recalculated bounds instead of getAABB.
					if (animator.getAnimatorType() == MeshAnimator.str_splineAnimator)
					{
						aabb = animator.recalculateBounds();
					}
					var scale = 1f;
					// Fits the larger extent to the bounds: bounds (2,1) and extents (4,1) give
					// min(0.5,1)=0.5. A zero extent keeps scale 1 and avoids dividing by zero.
					if (aabb.extents.x > 0 && aabb.extents.y > 0) scale = Mathf.Min(bounds.x / aabb.extents.x, bounds.y / aabb.extents.y);
					animator.transform.localScale *= scale;
					// Shifts by the scaled box centre so the preview sits centred on the
					// placeholder.
					animator.transform.position -= aabb.center * scale;
					this.loadedPreviews[buttonIndex] = animator;

				}
			}
		}

		/// <summary>
		/// Loads/sets/displays spot to this dropdownlist
		/// </summary>
		/// <param name="buttonIndex">This dropdownlist button index</param>
		/// <param name="spotImageIndex">Spot image index</param>
		public void SetSpotPreview(int buttonIndex, int spotImageIndex)
		{
			var key = Str.create("spot" + spotImageIndex);
			if (!this.loadedKeys[buttonIndex].Equals(key))
			{
				if (this.loadedPreviews[buttonIndex] != null) this.loadedPreviews[buttonIndex].destroy();
				var placeholder = this.myDropdownListButtons[buttonIndex].getChildByName<DisplayObject>("MeshPlaceHolder");
				if (placeholder != null)
				{
					// Here the key is stored only when a placeholder exists, so a later call
					// retries.
					this.loadedKeys[buttonIndex] = key;
					var spot = BaseObject.createObject<Spot>();
					spot.setup(0.16f);
					spot.setType(spotImageIndex);
					placeholder.addChild(spot);
					this.loadedPreviews[buttonIndex] = spot;
				}
			}
		}

	}
}
