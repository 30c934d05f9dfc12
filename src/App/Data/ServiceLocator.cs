/*
 * Tracks which entity the mouse is over and announces hover changes. update drains the public
 * static HoverEnteredEntity and HoverLeftEntity slots once per frame into EntityHoverLeaveEvent
 * and EntityHoverEnterEvent and remembers the hovered entity. GetMember reads a component from the
 * entity found by a collider hit test, or else from that remembered entity. Each new instance
 * replaces the one held in Instance.
 */
namespace App.Data
{
    using AppGlobals;
    using App.Caching;
    using App.Collections;

    public class ServiceLocator : BaseSystem
    {
        public static ServiceLocator Instance;
        public static Events.Entity HoverEnteredEntity;
        public static Events.Entity HoverLeftEntity;
        private Events.Entity myHoveredEntity;
        private IIndexedCollection<Entity> myAnimated;

        public ServiceLocator()
        {
            Instance = this;
        }

        public static void createButtonDownSound()
        {
            Globals.Objects.TryPlaySound(GameSettings.DefaultButtonClickSound(), false, 8, false);
        }

        public override void initialize(TextRenderer world)
        {
            base.initialize(world);
            myAnimated = world.GetGroup(world.AllOf(typeof(MeshAnimation)).GetMatcher());
        }

        // The entity under the mouse: the one whose mesh animator takes the top collider, else the last hovered one.
        public T GetMember<T>(int typeId) where T : Component2
        {
            Entity entity = getEntityUnderMouse();
            if (entity == null)
            {
                entity = myHoveredEntity;
            }

            if (entity == null)
            {
                return null;
            }

            return entity.GetComponentById<T>(typeId);
        }

        private Entity getEntityUnderMouse()
        {
            // Maps the top collider to its registered object and scans the MeshAnimation group for
            // the animator that is that object. Returns null when nothing is hit or before
            // initialize has set the group.
            UnityEngine.Collider collider = Globals.Windows.getTopCollision().collider;
            if (collider == null || myAnimated == null)
            {
                return null;
            }

            ni.game.based.BaseObject target = Globals.Windows.getRegisteredCollider(collider);
            for (int i = 0; i < myAnimated.Count(); i++)
            {
                MeshAnimation animation = myAnimated.Get(i).GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
                if (animation != null && animation.Animator != null && animation.Animator == target)
                {
                    return myAnimated.Get(i);
                }
            }

            return null;
        }

        protected override void update(float deltaTime)
        {
            // Leave is handled before enter, so if one entity leaves and another enters in the
            // same frame, the entered one stays hovered. A leave for an entity other than the
            // hovered one still fires its event but does not clear the hovered entity.
            if (HoverLeftEntity != null)
            {
                Events.Entity left = HoverLeftEntity;
                HoverLeftEntity = null;
                if (myHoveredEntity == left)
                {
                    myHoveredEntity = null;
                }

                Globals.Events.fireEvent(new Events.EntityHoverLeaveEvent(left));
            }

            if (HoverEnteredEntity != null)
            {
                Events.Entity entered = HoverEnteredEntity;
                HoverEnteredEntity = null;
                myHoveredEntity = entered;
                Globals.Events.fireEvent(new Events.EntityHoverEnterEvent(entered));
            }
        }

        protected override void onUnload()
        {
            HoverEnteredEntity = null;
            HoverLeftEntity = null;
            myHoveredEntity = null;
        }
    }
}
