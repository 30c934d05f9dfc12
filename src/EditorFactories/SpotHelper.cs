/*
 * Applies the same editor operation to an entity's spot component and to its mesh animation
 * component, acting on whichever of the two the entity carries (both, if it has both) and skipping
 * any that are missing. Each method finds these components by type id on the cached entity. Spot
 * rebuilding and visibility work from the dot list in the entity's DotRegistry, with spots held
 * and created by the given ISpotLocator. SetSelectorVisible adds or removes a child spot named
 * "selector" and then hands the dot spots to SetSpotsVisible.
 */
using App.Collections;
using App.Data;
using Events;
using ni.animation.mesh;
using ni.game.based;
using ni.ui.dragdrop;
using UnityEngine;

namespace EditorFactories
{
    public class SpotHelper
    {
        /// <summary>
        /// Turns the hover collider on or off for the spot and for the animator. When no collider
        /// exists yet, one is added only if enabling; disabling a missing collider does nothing.
        /// </summary>
        public static void SetHoverColliderEnabled(App.Caching.Entity entity, bool enabled)
        {
            SpotReference spotReference = entity.GetComponentById<SpotReference>(SpotReference.TypeId);
            MeshAnimation meshAnimation = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            if (spotReference != null)
            {
                Collider collider = spotReference.Spot.getHoverCollider();
                if (collider != null)
                {
                    collider.enabled = enabled;
                }
                else if (enabled)
                {
                    // The newly added collider is not set through the enabled flag here; only an
                    // existing collider gets that flag.
                    spotReference.Spot.addCollider();
                }
            }

            if (meshAnimation != null)
            {
                MeshAnimator animator = meshAnimation.Animator;
                Collider collider = animator.getHoverCollider();
                if (collider != null)
                {
                    collider.enabled = enabled;
                }
                else if (enabled)
                {
                    animator.addCollider(null);
                }
            }
        }

        /// <summary>
        /// Passes the same spot to addChild on each component that is present; an entity with
        /// neither component is left unchanged.
        /// </summary>
        public static void AddSpotToObject(App.Caching.Entity entity, Spot spot)
        {
            SpotReference spotReference = entity.GetComponentById<SpotReference>(SpotReference.TypeId);
            MeshAnimation meshAnimation = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            if (spotReference != null)
            {
                spotReference.Spot.addChild(spot);
            }

            if (meshAnimation != null)
            {
                MeshAnimator animator = meshAnimation.Animator;
                animator.addChild(spot);
            }
        }

        /// <summary>
        /// Wires one set of click, drag and hover callbacks into both the spot and the animator.
        /// Drag and drop is switched on as well, so the entity becomes draggable as soon as this
        /// returns.
        /// </summary>
        public static void SetupDragAndClick(App.Caching.Entity entity, VoidCallback onClick, VoidCallback onDragStart,
            DragDropHelper.DragDelegate onDrag, VoidCallback onDragEnd, VoidCallback onHoverEnter,
            VoidCallback onHoverLeave)
        {
            MeshAnimation meshAnimation = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            SpotReference spotReference = entity.GetComponentById<SpotReference>(SpotReference.TypeId);
            if (spotReference != null)
            {
                spotReference.Spot.myClickDelegate = onClick;
                spotReference.Spot.setDDListeners(onDragStart, onDrag, onDragEnd);
                spotReference.Spot.addOnHoverEnterDelegate(onHoverEnter);
                spotReference.Spot.addOnHoverLeaveDelegate(onHoverLeave);
                spotReference.Spot.enableDD(true);
            }

            if (meshAnimation != null)
            {
                MeshAnimator animator = meshAnimation.Animator;
                animator.setLBClickListener(onClick);
                animator.setDDListeners(onDragStart, onDrag, onDragEnd);
                animator.enableDD(true);
                animator.addOnHoverEnterDelegate(onHoverEnter);
                animator.addOnHoverLeaveDelegate(onHoverLeave);
            }
        }

        /// <summary>
        /// Destroys every spot the locator holds and then creates one spot per dot in registry
        /// order. Nothing happens for an entity without a DotRegistry.
        /// </summary>
        public static void RebuildSpots(App.Caching.Entity entity, ISpotLocator locator)
        {
            DotRegistry registry = entity.GetComponentById<DotRegistry>(DotRegistry.TypeId);
            if (registry != null)
            {
                UnorderedList<Spot> spots = locator.GetSpots();
                // Walking from the last index down means each RemoveAt(i) takes the current tail,
                // so indices not yet visited stay valid.
                for (int i = spots.Count() - 1; i >= 0; i--)
                {
                    spots.RemoveAt(i).destroy();
                }
                spots.Clear();
                if (locator != null)
                {
                    locator.ClearSelectedDot();
                }

                IIndexedCollection<ni.game.spots.Dot> dots = registry.GetDotList();
                for (int i = 0; i < dots.Count(); i++)
                {
                    // The locator is both the target of the call and its last argument.
                    locator.CreateSpotForDot(entity, dots.Get(i), locator);
                }
            }
        }

        /// <summary>
        /// Showing only creates spots for the registry's dots and does not clear existing ones
        /// first. Hiding destroys all of the locator's spots and clears its selected dot.
        /// </summary>
        public static void SetSpotsVisible(App.Caching.Entity entity, bool visible, ISpotLocator locator)
        {
            DotRegistry registry = entity.GetComponentById<DotRegistry>(DotRegistry.TypeId);
            if (registry != null)
            {
                IIndexedCollection<ni.game.spots.Dot> dots = registry.GetDotList();
                if (visible)
                {
                    for (int i = 0; i < dots.Count(); i++)
                    {
                        locator.CreateSpotForDot(entity, dots.Get(i), locator);
                    }
                }
                else
                {
                    UnorderedList<Spot> spots = locator.GetSpots();
                    for (int i = spots.Count() - 1; i >= 0; i--)
                    {
                        spots.RemoveAt(i).destroy();
                    }
                    spots.Clear();
                    if (locator != null)
                    {
                        locator.ClearSelectedDot();
                    }
                }
            }
        }

        /// <summary>
        /// Shows or hides the "selector" child under the entity's spot, then sets the dot spots to
        /// the same visibility.
        /// </summary>
        public static void SetSelectorVisible(App.Caching.Entity entity, bool visible, ISpotLocator locator)
        {
            SpotReference spotReference = entity.GetComponentById<SpotReference>(SpotReference.TypeId);
            if (spotReference != null)
            {
                if (visible)
                {
                    Spot selector = BaseObject.createObject<Spot>(null, true);
                    selector.name = "selector";
                    selector.setup(0.26f, false);
                    selector.setType(3);
                    spotReference.Spot.addChild(selector);
                    selector.transform.localPosition = new Vector3(0f, 0f, 0.001f);
                }
                else
                {
                    // The lookup uses the same name that was assigned when the selector was
                    // created.
                    Spot selector = spotReference.Spot.getChildByName<Spot>("selector");
                    if (selector != null)
                    {
                        selector.destroy();
                    }
                }

                // Returning here keeps the mesh-animation branch below from calling
                // SetSpotsVisible a second time.
                if (locator != null)
                {
                    SetSpotsVisible(entity, visible, locator);
                    return;
                }
            }

            // Reached when the entity has no spot reference or when no locator was given.
            MeshAnimation meshAnimation = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            if (meshAnimation != null)
            {
                SetSpotsVisible(entity, visible, locator);
            }
        }
    }
}
