using App.Math;
using AppGlobals;
using ni.events;
using ni.game.based;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.game.logic.workqueue;
using ni.serialization;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using System;
using System.Collections.Generic;

namespace ni.game.achievements {
  /// <summary>
  /// Manage achievements.
  /// </summary>
  public class AchieveManager {
    /// <summary>
    /// The refund listener holder.
    /// </summary>
    private static IListenerHolder myRefundCostListenerHolder;
    /// <summary>
    /// The refund cost event.
    /// </summary>
    private static EventCallback<RefundCostEvent> myRefundCostCallback;

    /// <summary>
    /// The logic manager.
    /// </summary>
    static LogicManager myLogicManager = new LogicManager();

    /// <summary>
    /// Store achievements.
    /// </summary>
    private static List<Achieve> myAchievements = new List<Achieve>();
    /// <summary>
    /// Achievement listener holders.
    /// </summary>
  private static List<ListenerHolder> myHolders = new List<ListenerHolder>();
    /// <summary>
    /// Achieves, that to show the user.
    /// </summary>
    static Queue<Achieve> showAchievesQueue = new Queue<Achieve>();

    /// <summary>
    /// Config name.
    /// </summary>
    static readonly Str strConfigAchievements = Str.create("Config/achievements");

    /// <summary>
    /// Gets achiev to show.
    /// </summary>
    /// <returns>The achiev to show.</returns>
    public static Achieve getAchieveToShow() {
      // Achievements are shown in the order they were completed. Returns null when nothing is
      // waiting.
      if (showAchievesQueue.Count > 0) {
        return showAchievesQueue.Dequeue();
      }

      return null;
    }

    /// <summary>
    /// Determines whether the show queue is empty.
    /// </summary>
    /// <returns><c>true</c> if this instance is show queue empty; otherwise, <c>false</c>.</returns>
    public static bool isShowQueueEmpty() {
      return showAchievesQueue.Count == 0;
    }

    /// <summary>
    /// Loads the configuration.
    /// </summary>
    /// <param name="currGameplayMode">Current gameplay mode.</param>
    public static void loadConfig (string currGameplayMode) {
      // Rebuilds everything from scratch. Each MainLogic variable gets a mirror named
      // "userprofile.<name>", seeded from the tracker key "<mode>_<mirror name>", e.g.
      // "Survival_userprofile.gold".
      myHolders.Clear ();
      myLogicManager = new LogicManager ();
      myAchievements = new List<Achieve> ();
      List<CalcVarBase> tVariables = Globals.MainLogic.getVariables ();
      for (int i = 0; i < tVariables.Count; ++i) {
        var tLocalName = Str.create ("userprofile." + tVariables [i].getName ().String);
        myLogicManager.addVariableFloat (tLocalName, Str.Empty, Globals.Tracker.GetFloat (currGameplayMode + "_" + tLocalName), string.Empty);
        // The holder copies only increases of the source variable into the mirror.
        myHolders.Add (new ListenerHolder (tVariables [i], myLogicManager.tryGetVariable (tLocalName)));
      }

      var tJson = JsonSerializer.createFromTextFile (strConfigAchievements, true);
      var tAchievements = tJson.getArray ("achievements");
      if (tAchievements != null) {
        for (int i = 0; i < tAchievements.size(); ++i) {
          var tAchieve = new Achieve (myLogicManager);
          try {
            tAchieve.unSerialize (tAchievements.getItem (i));
            myAchievements.Add (tAchieve);
          } catch (Exception e) {
            // A bad entry is logged and skipped; the remaining achievements still load.
            UnityEngine.Debug.LogError ("Cannot unserialize achievement: " + e.Message);
          }
        }
      }
    }

    /// <summary>
    /// Gets amount of achievements.
    /// </summary>
    /// <returns>The achieves count.</returns>
    public static int getAchievesCount () {
      return myAchievements.Count;
    }

    /// <summary>
    /// Gets amount of completed achievements.
    /// </summary>
    /// <returns>The completed achieves count.</returns>
    public static int getCompletedAchievesCount () {
      int tAmount = 0;
      for (int i = 0; i < myAchievements.Count; ++i) {
        if (myAchievements[i].getCompleted()) {
          ++tAmount;
        }
      }

      return tAmount;
    }

    /// <summary>
    /// Gets an achieve by the specified id.
    /// </summary>
    /// <returns>The achieve.</returns>
    /// <param name="achieveId">Achieve identifier.</param>
    public static Achieve getAchieve(string achieveId) {
      for (int i = 0; i < myAchievements.Count; ++i) {
        if (myAchievements[i].getId() == achieveId) {
          return myAchievements[i];
        }
      }

      return null;
    }

    /// <summary>
    /// Reset to the last save.
    /// </summary>
    /// <param name="currGameplayMode">Current gameplay mode.</param>
    public static void reset (string currGameplayMode) {
      // Restores mirrors and completion flags for this mode from the tracker, using the same keys
      // _save writes.
      for (int i = 0; i < myHolders.Count; ++i) {
        var tHolder = myHolders [i];
        tHolder._reset (currGameplayMode);
      }
      for (int i = 0; i < myAchievements.Count; ++i) {
        myAchievements [i].setCompleted (Globals.Tracker.GetBool (currGameplayMode + "_ACHIEVE_COMPLETED_" + myAchievements [i].getId ()));
      }
    }

    /// <summary>
    /// Mark an achievement as completed.
    /// </summary>
    /// <param name="achieveId">Achieve identifier.</param>
    /// <param name="isCompleted">If set to <c>true</c> is completed.</param>
    public static void setAchieveCompleted (string achieveId, bool isCompleted) {
      // Only the first achievement with a matching id changes; an unknown id does nothing. Setting
      // false neither queues the achievement nor restarts its trigger.
      for (int i = 0; i < myAchievements.Count; ++i) {
        if (myAchievements[i].getId() == achieveId) {
          myAchievements[i].setCompleted(isCompleted);

          if (isCompleted) {
            showAchievesQueue.Enqueue(myAchievements[i]);
            // The window is told to open with no target; it pulls achievements via
            // getAchieveToShow.
            Globals.Events.fireEvent(new ActionEvent("showAchieveWindow", (BaseObject)null));
          }
          break;
        }
      }
    }

    /// <summary>
    /// Adding event listeners, delegates, etc.
    /// </summary>
    public static void startListen () {
      for (int i = 0; i < myAchievements.Count; ++i) {
        // Completed achievements never start their triggers.
        if (!myAchievements [i].getCompleted ()) {
          myAchievements [i].startListen ();
        }
      }
      /// Использую RefundCostEvent для учета потраченных игроком ресурсов.
      /// Это работает для всего, что использует RefundCostEvent (см. рефанд юнита).
      if (myRefundCostListenerHolder == null) {
        // Registered only once even if startListen repeats. stopListen nulls the holder so the
        // next start registers again.
        myRefundCostListenerHolder = Globals.Events.registerListener (new EventCallback<RefundCostEvent> (
          (RefundCostEvent evt) => {
            for (int j = 0; j < evt.RESOURCES.Count; ++j) {
              var tResource = evt.RESOURCES [j];
              for (int i = 0; i < myHolders.Count; ++i) {
                var tHolder = myHolders [i];
                // A refund lowers the matching counter, e.g. refunding 50 "gold" decrements
                // "userprofile.global.gold.incremented.counter" by 50.
                if (tHolder.myDestVar.getName () == Str.create ("userprofile.global." + tResource.getName () + ".incremented.counter")) {
                  tHolder.myDestVar.dec (tResource.getValue ());
                }
              }
            }
          }));
      }
    }

    /// <summary>
    /// Removing event listeners, properly destroying objects, etc.
    /// </summary>
    public static void stopListen () {
      for (int i = 0; i < myAchievements.Count; ++i) {
        // Called on every achievement, including completed ones that startListen skipped.
        myAchievements [i].stopListen ();
      }

      if (myRefundCostListenerHolder != null) {
        myRefundCostListenerHolder.unlisten ();
        myRefundCostListenerHolder = null;
      }
    }

    /// <summary>
    /// Save to local storage.
    /// </summary>
    /// <param name="currGameplayMode">Current gameplay mode.</param>
    public static void save (string currGameplayMode) {
      // Queued as a job on Globals.PrimaryHandler, so the values saved are those present when the
      // job runs, not those at this call.
      Globals.PrimaryHandler.AddJob (0L, new VoidAction (() => {
        _save (currGameplayMode);
      }), "AchieveManager._save", false, 0);
    }

    /// <summary>
    /// Save to local storage.
    /// </summary>
    /// <param name="currGameplayMode">Current gameplay mode.</param>
    private static void _save (string currGameplayMode) {
      var tVars = myLogicManager.getVariables ();
      for (int i = 0; i < tVars.Count; ++i) {
        var tValue = TypeConvert.asFloat (tVars [i].getValue ());
        // Zero is never written, so a mirror that falls back to 0 keeps its last nonzero stored
        // value.
        if (tValue != 0) {
          // Same key loadConfig and ListenerHolder._reset read, e.g. "Survival_userprofile.gold".
          Globals.Tracker.SetFloat (currGameplayMode + "_" + tVars [i].getName (), tValue);
        }
      }
      for (int i = 0; i < myAchievements.Count; ++i) {
        // Only true is ever written, so un-completing never clears a stored flag.
        if (myAchievements [i].getCompleted ()) {
          Globals.Tracker.SetBool (currGameplayMode + "_ACHIEVE_COMPLETED_" + myAchievements [i].getId (), true);
        }
      }
    }

    /// <summary>
    /// Mirrors increases of a source variable into a destination variable.
    /// </summary>
    public class ListenerHolder : HookSubscriber {
      /// <summary>
      /// The destination variable.
      /// </summary>
      public CalcVarBase myDestVar;
      /// <summary>
      /// The id of the listener registered on the source variable.
      /// </summary>
      private ulong myId;

      /// <summary>
      /// Initializes a new instance of the <see cref="ni.game.achievements.AchieveManager.ListenerHolder"/> class.
      /// </summary>
      /// <param name="srcVar">Source variable.</param>
      /// <param name="destVar">Destination variable.</param>
      public ListenerHolder(CalcVarBase srcVar, CalcVarBase destVar) : base(null) {
        myDestVar = destVar;
        // The id is kept so the hook handler removes exactly this registration from the source
        // variable.
        myId = srcVar.addValueListener(new CalcVarBase.SetValueListener(setValueListener));
        addHandler(new HookHandler(() => {
          srcVar.removeValueListener(myId);
        }), null);
      }

      /// <summary>
      /// Adds the positive difference of the source value to the destination variable.
      /// </summary>
      public void setValueListener(CalcVarBase calcVar, object oldValue, object newValue) {
        var tOldValue = TypeConvert.asFloat(oldValue);
        var tNewValue = TypeConvert.asFloat(newValue);
        var tDelta = tNewValue - tOldValue;
        // Only increases count. Going from 10 to 25 adds 15 to the destination, while going from
        // 25 to 10 leaves it unchanged.
        if (tDelta > 0) {
          myDestVar.inc(tDelta);
        }
      }

      /// <summary>
      /// Restores the destination variable from local storage.
      /// </summary>
      /// <param name="currGameplayMode">Current gameplay mode.</param>
      public void _reset(string currGameplayMode) {
        // Overwrites the destination with the stored value, discarding any increase not yet saved.
        var tValue = Globals.Tracker.GetFloat(currGameplayMode + "_" + myDestVar.getName());
        myDestVar.setValue(tValue);
      }
    }
  }
}
