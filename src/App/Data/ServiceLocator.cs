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

        public ServiceLocator()
        {
            Instance = this;
        }

        public static void createButtonDownSound()
        {
            Globals.Objects.TryPlaySound(GameSettings.DefaultButtonClickSound(), false, 8, false);
        }

        public T GetMember<T>(int typeId) where T : Component2
        {
            if (myHoveredEntity == null)
            {
                return null;
            }

            return myHoveredEntity.GetComponentById<T>(typeId);
        }

        protected override void update(float deltaTime)
        {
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
