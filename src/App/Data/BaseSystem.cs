/*
 * Base for systems that are bound to a TextRenderer world and updated once per tick. A system can
 * be unloaded at once or after a delay counted in ticks.
 */
namespace App.Data
{
    using AppGlobals;

    public abstract class BaseSystem
    {
        protected TextRenderer myWorld;
        /// <summary>
        /// -1 means no unload is pending. A positive value counts the ticks left until onUnload
        /// runs.
        /// </summary>
        private int myUnloadCountdown = -1;

        public virtual void initialize(TextRenderer world)
        {
            myWorld = world;
        }

        /// <summary>
        /// A delay of zero or less unloads at once and cancels any pending countdown. A positive
        /// delay replaces any pending one. With a delay of 2, onUnload runs during the second tick,
        /// before that tick's update.
        /// </summary>
        public void unload(int delayFrames)
        {
            if (delayFrames <= 0)
            {
                myUnloadCountdown = -1;
                this.onUnload();
                return;
            }

            myUnloadCountdown = delayFrames;
        }

        public void tick(float deltaTime)
        {
            if (myUnloadCountdown > 0)
            {
                myUnloadCountdown--;
                if (myUnloadCountdown == 0)
                {
                    myUnloadCountdown = -1;
                    this.onUnload();
                }
            }

            this.update(deltaTime);
        }

        protected abstract void update(float deltaTime);

        protected abstract void onUnload();
    }
}
