using ni.game.logic;
using ni.serialization;
using ni.utils.str;

namespace ni.game.achievements {
  /// <summary>
  /// Represent a single achievement instance.
  /// </summary>
  public class Achieve : ISerializable {
    /// <summary>
    /// The trigger.
    /// </summary>
    private Trigger myTrigger;
    /// <summary>
    /// The achievement id.
    /// </summary>
    private string myId;
    /// <summary>
    /// Localization key for achievement name.
    /// </summary>
    private string myNameKey;
    /// <summary>
    /// Localization key for achievement description.
    /// </summary>
    private string myDescriptionKey;
    /// <summary>
    /// The icon alias.
    /// </summary>
    private Str myIcon;
    /// <summary>
    /// The isCompletted flag.
    /// </summary>
    private bool myIsCompleted = false;

    /// <summary>
    /// Initializes a new instance of the <see cref="ni.game.achievements.Achieve"/> class.
    /// </summary>
    /// <param name="logicManager">Logic manager.</param>
    public Achieve(LogicManager logicManager) {
      // AchieveManager passes one shared LogicManager to every achievement, so all triggers see
      // the same mirrored variables.
      myTrigger = new Trigger(logicManager);
    }

    /// <summary>
    /// Indicates whether the achievement is completed. In this case
    /// achievement trigger will not work anymore, local storage will
    /// mark this achievement as completed.
    /// </summary>
    /// <param name="isCompleted">If set to <c>true</c> is completed.</param>
    public void setCompleted(bool isCompleted) { myIsCompleted = isCompleted; }
    /// <summary>
    /// Gets the completed state.
    /// </summary>
    /// <returns><c>true</c>, if completed was geted, <c>false</c> otherwise.</returns>
    public bool getCompleted() { return myIsCompleted; }
    /// <summary>
    /// Gets the achievement id.
    /// </summary>
    /// <returns>The identifier.</returns>
    public string getId() { return myId; }
    /// <summary>
    /// Gets the localization key for the achievement name.
    /// </summary>
    /// <returns>The name key.</returns>
    public string getNameKey() { return myNameKey; }
    /// <summary>
    /// Gets the localization key for the achievement description.
    /// </summary>
    /// <returns>The description key.</returns>
    public string getDescriptionKey() { return myDescriptionKey; }
    /// <summary>
    /// Gets the icon alias.
    /// </summary>
    /// <returns>The icon.</returns>
    public Str getIcon() { return myIcon; }
    /// <summary>
    /// Starts listening to the trigger.
    /// </summary>
    public void startListen() { myTrigger.startListen(); }
    /// <summary>
    /// Stops listening to the trigger.
    /// </summary>
    public void stopListen() { myTrigger.stopListen(); }
    
    /// <summary>
    /// Serialize to the specified serializer - NOT IMPLEMENTED (SEE <see cref="AchieveManager._save"/>)
    /// </summary>
    public void serialize (JsonSerializer serializer) {
    }

    /// <summary>
    /// Unserialize from the specified serializer.
    /// </summary>
    public void unSerialize (JsonSerializer serializer) {
      // Completion is not read from config; AchieveManager.reset sets it from the tracker. The id
      // builds the stored key "<mode>_ACHIEVE_COMPLETED_<id>", so achievements with equal ids
      // share one stored flag.
      myId = serializer.getString("id", string.Empty);
      myNameKey = serializer.getString("nameKey", string.Empty);
      myDescriptionKey = serializer.getString("descriptionKey", string.Empty);
      myIcon = serializer.getStr("icon");
      // If this throws, AchieveManager.loadConfig logs the error and leaves this achievement out
      // of the list.
      myTrigger.unSerialize(serializer.getObject("trigger"));
      // The trigger receives the achievement id only after its own configuration has been loaded.
      myTrigger.setParameter(myId);
    }
  }
}
