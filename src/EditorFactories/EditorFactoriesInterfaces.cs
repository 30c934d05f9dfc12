/*
 * Declares editor-side contracts. IWorldQuery switches and reads the locale and translates keys;
 * ISpotLocator manages Spot objects placed for Dot objects; IDisposableHandle controls an
 * animation set up through Animate with a duration; IBoundsAware holds bounds listener
 * subscriptions. The delegates give the easing, update and completion callbacks that Animate and
 * SetCompletedCallback take.
 */
using App.Collections;
using ni.game.based;
using ni.game.spots;
using ni.utils.str;
using UnityEngine;

namespace EditorFactories
{
    //=========================================
    //				IWorldQuery
    //=========================================
    public interface IWorldQuery
    {
        void SwitchLocale(Str locale);
        AssetCache CurrentLocale();
        /// <summary>
        /// LocalizeKey takes a Str key and Localize takes a plain string; both return the text as a
        /// string.
        /// </summary>
        string LocalizeKey(Str key);
        string Localize(string key);
        void ExportLocale();
    }

    public delegate void ObjectAction(object target);
    /// <summary>
    /// The parameters are time, start value, change and duration; for example, a linear combiner
    /// would return from + change * time / duration.
    /// </summary>
    public delegate float FloatCombiner(float time, float from, float change, float duration);
    public delegate void ClearAction();

    public interface IBoundsAware
    {
        void AddBoundsListener(App.Caching.BoundsHandler handler);
        void RemoveBoundsListener(App.Caching.BoundsHandler handler);
    }

    //=========================================
    //				ISpotLocator
    //=========================================
    public interface ISpotLocator
    {
        UnorderedList<Spot> GetSpots();
        void HighlightNearestSpot(Vector3 position);
        void ClearSelectedDot();
        void RemoveDotSpot(Dot dot);
        Spot FindSpotForDot(Dot dot);
        void UpdateDotColor(Dot dot);
        int GetDotFrame(Dot dot);
        void PositionSpotForDot(App.Caching.Entity entity, Dot dot);
        /// <summary>
        /// CreateSpotForDot also receives an ISpotLocator, so a locator other than the implementer
        /// itself can be passed in.
        /// </summary>
        void CreateSpotForDot(App.Caching.Entity entity, Dot dot, ISpotLocator locator);
        void AttachActionObject(App.Caching.Entity entity, Spot spot, Str name, Str action);
        void SelectDotSpot(Dot dot);
        VoidCallback CreateDotDragHandler(App.Caching.Entity entity, Dot dot, Spot spot, App.Data.MeshAnimation animation);
    }

    public enum ActionKind
    {
        None = 0,
        Move = 1,
        Select = 2,
        Remove = 3,
        Properties = 4,
        Layers = 5,
        Globals = 6,
    }

    //=========================================
    //				IDisposableHandle
    //=========================================
    public interface IDisposableHandle
    {
        Str GetKey();
        void SetKey(Str key);
        void Start();
        bool IsRunning();
        float GetProgress();
        /// <summary>
        /// The bool parameters of Stop, Play and destroy all default to false when omitted.
        /// </summary>
        void Stop(bool complete = false);
        void Play(bool restart = false);
        void destroy(bool suppressCompletedDelegate = false);
        /// <summary>
        /// Animate and SetLoop both return IDisposableHandle, so setup calls can be chained; easing
        /// and onUpdate default to null.
        /// </summary>
        IDisposableHandle Animate(float duration, object target, FloatCombiner easing = null, ObjectAction onUpdate = null);
        void SetCompletedCallback(ClearAction callback);
        void SetDelay(float delay);
        bool IsCompleted();
        IDisposableHandle SetLoop(bool loop);
    }
}
