using ni.game.based;
using ni.serialization;
using ni.events;
using ni.game.logic.workqueue;

namespace ni.game.gameresources.events {
  /// <summary>
  /// Common action event.
  /// </summary>
  public class ActionEvent : AbstractEvent {
    /// <summary>
    /// The action name.
    /// </summary>
    public string ACTION = string.Empty;
    /// <summary>
    /// The target game object.
    /// </summary>
    public BaseObject myTarget;
    /// <summary>
    /// Initializes a new instance of the <see cref="ActionEvent"/> class.
    /// </summary>
    /// <param name="action">Action name.</param>
    public ActionEvent(string action) {
      // With this constructor myTarget stays null.
      ACTION = action;
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="ActionEvent"/> class.
    /// </summary>
    /// <param name="action">Action name.</param>
    public ActionEvent(string action, BaseObject target) {
      ACTION = action;
      myTarget = target;
    }
    /// <summary>
    /// Determines whether the event action matches the provided specified action.
    /// </summary>
    /// <returns><c>true</c> if this instance check the specified action; otherwise, <c>false</c>.</returns>
    /// <param name="action">Action.</param>
    public bool check(string action) {
      // An exact, case-sensitive string comparison. A null action matches only when ACTION is null
      // too.
      return ACTION == action;
			}
  }
}
