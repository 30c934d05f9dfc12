/*
 * Root of the manuscript expressions: holds a fixed command name and an optional label. It
 * implements clone through the virtual create, so subclasses get an instance of their own type and
 * then copy their own fields. By default execute returns true, reporting immediate completion.
 */
using UnityEngine;

namespace ni.manuscript.expressions {
    public class BaseExpression : IManuscriptExpression, ni.serialization.ISerializable {
        string myCommand;
        string myLabel;
        public BaseExpression(string command) {
            myCommand = command;
        }

        #region IManuscriptExpression implementation
        public string getCommand() {
            return myCommand;
        }
        public string getLabel() {
            return myLabel;
        }

        public virtual IManuscriptExpression create() {
            return new BaseExpression(myCommand);
        }
        public virtual IManuscriptExpression clone() {
            BaseExpression result = (BaseExpression)create();
            result.myLabel = myLabel;
            return result;
        }
        public virtual void serialize(ni.serialization.JsonSerializer serializer) {
            serializer.add("cmd", myCommand);
            if (!string.IsNullOrEmpty(myLabel)) {
                serializer.add("label", myLabel);
            }
        }

        /// <summary>
        /// Only the label is read here, since the command comes from the constructor; a missing
        /// label stays null.
        /// </summary>
        public virtual void unSerialize(ni.serialization.JsonSerializer serializer) {
            myLabel = serializer.getString("label", null);
        }

        public virtual bool execute(Manuscript script, float deltaTime) {
            return true;
        }
        
        public virtual void clear() {
        }
        #endregion
    }
}
