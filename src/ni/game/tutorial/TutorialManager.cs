/*
 * Tracks a single tutorial fog screen and the objects that stay lit above it. openFogScreen
 * replaces any existing fog window, blocks key presses, pauses game time and fires
 * TutorialOpenFogScreenEvent. Objects added afterwards are pushed into the fog window's dispatcher
 * pump and, by default, brightened with a mesh-animator tween, while removed entities get
 * darkening HSBA and RGBT tweens. The add and remove methods dereference the fog window, so they
 * need an open fog screen. closeFogScreen unblocks keys, releases every registered object without
 * darkening and destroys the window; the arrow and balloon each hold one slot whose object is
 * destroyed when it is replaced or cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using ni.game.based;
using ni.ui;
using ni.game.based.text;
using ni.game.logic;
using ni.utils.str;
using ni.events;
using ni.utils.math;
using ni.animation;
using AppGlobals;
using App.Collections;
using App.Data;
using Events;
using EditorFactories;

namespace ni.game.tutorial
{
	/// <summary>
	/// Carries no data; it only signals that the fog screen was opened.
	/// </summary>
	public class TutorialOpenFogScreenEvent : AbstractEvent
	{
		public TutorialOpenFogScreenEvent():base()
		{
		}
	}

    public static class TutorialManager
    {
        /// <summary>
        /// Non-null exactly while the fog screen is open, which is what isFogScreenOpened reports.
        /// </summary>
        private static UIWindowBaseObject myTutorialWindow = null;
        /// <summary>
        /// Both lists are static, shared by all callers, and returned directly by getObjects and
        /// getEntities, so callers get the live lists.
        /// </summary>
        private static readonly List<BaseObject> myObjects = new List<BaseObject>();
        private static readonly List<Entity> myEntities = new List<Entity>();
        private static BaseObject myArrow = null;
        private static BaseObject myBalloon = null;
        
        public static readonly Str str_tutorial_brightness_effect = Str.create("tutorial_brightness_effect");
        
        public static bool isDarkenMode = false;
        /// <summary>
        /// Darkening targets: the HSBA values come from game settings, and the RGBT lerp ends at
        /// black with a fourth component of 0.15.
        /// </summary>
        private static readonly Vector3 finishHSBA = new Vector3(GameSettings.DarkenHslaHue(), GameSettings.DarkenHslaSaturation(), GameSettings.DarkenHslaLightness());
        private static readonly Vector4 finishRGBT = new Vector4(0,0,0,0.15f);
		
        public static void openFogScreen()
        {
            // Closing first means a second open discards the old window and every registered
            // object rather than stacking windows.
            closeFogScreen();
			Globals.Windows.blockKeyPressed(true);
            myTutorialWindow = BaseObject.createObject<UIWindowBaseObject>();
            myTutorialWindow.name = "TutorialFogScreen";
            Globals.Windows.addWindow(myTutorialWindow, WindowType.SystemTop);

			GameTime.SetPaused(true);
			Globals.Events.fireEvent<TutorialOpenFogScreenEvent>(new TutorialOpenFogScreenEvent());
        }
        
        public static BaseObject getArrow()
        {
            return myArrow;
        }
        
        public static bool isFogScreenOpened()
        {
            return myTutorialWindow != null;
        }
        
        public static void addArrow(BaseObject bo)
        {
            removeArrow();
            myArrow = bo;
        }
        
        public static void removeArrow()
        {
            if (myArrow != null)
            {
                BaseObject.destroy(myArrow);
                myArrow = null;
            }
        }

        public static void addBalloon(BaseObject bo)
        {
            removeBalloon();
            myBalloon = bo;
        }
        
        public static void removeBalloon()
        {
            if (myBalloon != null)
            {
                myBalloon.destroy();
                myBalloon = null;
            }
        }
        
        public static List<BaseObject> getObjects()
        {
            return myObjects;
        }

        public static List<Entity> getEntities()
        {
            return myEntities;
        }

        public static void setDarkenHSBA(Entity entity)
        {
            // Starts the HSBA scale and RGBT lerp tweens that darken an entity, registering each
            // both globally and in the entity's tween manager under fixed keys, so addObject can
            // destroy them when the entity is lit again. Entities whose renderer is null are left
            // unchanged.
            RendererReference rendererComponent = entity.GetComponentById<RendererReference>(RendererReference.TypeId);

            RendererHolder rendererHolder = rendererComponent.Renderer;
            if (rendererComponent.Renderer == null)
            {
                return;
            }
            IDisposableHandle tween = TweenFactory.CreateHsbaScaleTween(rendererHolder, false, finishHSBA, 0f, 1f, 1f, EaseCurves2.EaseInOut);
            EditorFactories.TweenManager.AddTween(tween);
            Events.TweenManager taskRunner = entity.GetComponentById<Events.TweenManager>(Events.TweenManager.TypeId);
            taskRunner.AddTween(SystemStrings.str_tutorialDarkenHSBA, tween);

            IDisposableHandle tween2 = TweenFactory.CreateRgbtLerpTween(rendererHolder, false, finishRGBT, 0f, 1f, 1f, EaseCurves2.EaseInOut);
            EditorFactories.TweenManager.AddTween(tween2);
            taskRunner.AddTween(SystemStrings.str_tutorialDarkenRGBT, tween2);
        }

        public static void addObject(Entity entity, bool allowTween = true)
        {
            // Only entities with a MeshAnimation are tracked; its animator, not the entity, goes
            // into the object list and the dispatcher pump.
            MeshAnimation rendererComponent = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            if(rendererComponent == null)
            {
                return;
            }
            myObjects.Add(rendererComponent.Animator);            

            myEntities.Add(entity);
            myTutorialWindow.addToDispatcherPump(rendererComponent.Animator);
            if(!allowTween)
            {
                return;
            }
            Events.TweenManager taskRunner = entity.GetComponentById<Events.TweenManager>(Events.TweenManager.TypeId);
            if (taskRunner == null)
            {
                return;
            }
            // Lighting an entity cancels any pending darkening and resets its HSBA effect to
            // (0,0,0,1) before the brightness tween runs.
            taskRunner.destroyTween(SystemStrings.str_tutorialDarkenHSBA);
            taskRunner.destroyTween(SystemStrings.str_tutorialDarkenRGBT);

            rendererComponent.Animator.RendererHolder.setEffectHSBA(new Vector4(0, 0, 0,  1));
            // An existing brightness tween is pulled out of the global manager and replayed, so
            // the AddTween at the end registers it there once in either branch.
            IDisposableHandle tween = taskRunner.GetTween(str_tutorial_brightness_effect);
            if(tween == null)
            {
                tween = TweenFactory.CreateMeshAnimatorTween(rendererComponent.Animator, false);
                taskRunner.AddTween(str_tutorial_brightness_effect, tween);
            }
            else
            {
                EditorFactories.TweenManager.RemoveTween(tween);
                tween.Play(true);
            }            
            EditorFactories.TweenManager.AddTween(tween);
        }
        
        /// <summary>
        /// Reverses addObject: darkens the entity, drops its animator from the list and the pump,
        /// and destroys its brightness tween; the entity leaves the entity list even when it has no
        /// MeshAnimation.
        /// </summary>
        public static void removeObject(Entity entity)
        {
            if (entity != null)
            {
                MeshAnimation rendererComponent = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
                if (rendererComponent != null)
                {
                    setDarkenHSBA(entity);
                    myObjects.Remove(rendererComponent.Animator);
                    myTutorialWindow.removeFromDispatcherPump(rendererComponent.Animator);
                    Events.TweenManager taskRunner = entity.GetComponentById<Events.TweenManager>(Events.TweenManager.TypeId);
                    taskRunner.destroyTween(str_tutorial_brightness_effect);
                }
                myEntities.Remove(entity);
            }
        }

        public static void addObject(BaseObject bo, bool allowTween = true)
        {
            myObjects.Add(bo);
			// Text objects are undarkened here and darkened again in removeObject; the object
			// itself is listed in addition to the animator the entity overload lists.
			TextObjectTMP t = bo as TextObjectTMP;
			if(t!=null)
			{
				t.darkenText(false);
			}
            addObject(bo.getEntity(), allowTween);
            myTutorialWindow.addToDispatcherPump(bo);
        }
        
        public static void removeObject(BaseObject bo)
        {
            if (bo != null)
            {
                myObjects.Remove(bo);
				TextObjectTMP t = bo as TextObjectTMP;
				if(t!=null)
				{
					t.darkenText(true);
				}
                removeObject(bo.getEntity());
                myTutorialWindow.removeFromDispatcherPump(bo);
            }
        }
        
        /// <summary>
        /// With closing true, as closeFogScreen passes it, entities are released without darkening;
        /// otherwise each tracked entity gets the darkening tweens as it is released.
        /// </summary>
        public static void removeAllObjects(bool closing = false)
        {
            for (int i = 0; i < myObjects.Count; ++i)
            {
                BaseObject bo = myObjects[i];
                myTutorialWindow.removeFromDispatcherPump(bo);
            }
            myObjects.Clear();

            for (int i = 0; i < myEntities.Count; ++i)
            {
                Entity entity = myEntities[i];
                MeshAnimation rendererComponent = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
                if (rendererComponent != null)
                {
                    if(!closing)
                    {
                        setDarkenHSBA(entity);
                    }
                    BaseObject bo = rendererComponent.Animator;
                    if (bo != null)
                    {
                        myTutorialWindow.removeFromDispatcherPump(bo);
                    }
                    Events.TweenManager taskRunner = entity.GetComponentById<Events.TweenManager>(Events.TweenManager.TypeId);
                    taskRunner.destroyTween(str_tutorial_brightness_effect);                    
                }
            }
            myEntities.Clear();
            // The arrow and balloon are cleared too, so neither outlives the registered objects.
            removeArrow();
            removeBalloon();
        }

        public static void closeFogScreen()
        {
			// Also works with no fog window open: with empty lists nothing touches the window, and
			// the window is destroyed only if present.
			Globals.Windows.blockKeyPressed(false);
            removeAllObjects(true);
            if (myTutorialWindow != null)
            {
                Globals.Windows.removeWindow(myTutorialWindow);
                myTutorialWindow.destroy();
                myTutorialWindow = null;
            }
        }

        public static bool isTutorialActive()
        {
            // Reads the IsTutorialActive logic variable and treats any value above zero as active.
            return TypeConvert.asInt(Globals.MainLogic.getVariableValue(SystemStrings.str_IsTutorialActive)) > 0;
        }
    }
}
