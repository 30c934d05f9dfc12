/*
 * Creates the game's boot manager when the scene starts. Awake destroys any old holder object,
 * keeps the launcher across scene loads, and adds the BaseBootManager subclass named in the
 * settings to a new child holder.
 */
using System;
using UnityEngine;
using App.Collections;

namespace ni.core
{
    [ExecuteInEditMode]
    public class Launcher : MonoBehaviour
    {
        public Launcher()
        {
        }
        
        private BaseBootManager myBootManager;

        private static bool myIsRuntime = true;
        
        public static bool isRuntime()
        {
            return myIsRuntime;
        }
        
        void Awake()
        {
            GameObject bootManagerHolder = GameObject.Find("BOOT_MANAGER_HOLDER");

            if (bootManagerHolder != null)
            {
                ni.game.based.BaseObject.destroy(bootManagerHolder);
            }

            DontDestroyOnLoad(gameObject);

            bootManagerHolder = new GameObject("BOOT_MANAGER_HOLDER");

            bootManagerHolder.transform.SetParent(transform);

            // The class name must resolve through Type.GetType, so it needs its namespace.
            Type type = Type.GetType(GameSettings.BootManagerClass());

            myBootManager = (BaseBootManager)bootManagerHolder.AddComponent(type);
        }

        public BaseBootManager getBootManager()
        {
            return myBootManager;
        }
    }
}
