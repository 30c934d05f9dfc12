/*
 * Declares a serializable script step: execute takes a Manuscript and a frame delta time and
 * returns a bool, and create, clone and clear manage instances.
 */
using ni.serialization;

namespace ni.manuscript.expressions
{
    //=========================================
    //			IManuscriptExpression
    //=========================================
    public interface IManuscriptExpression : ISerializable
    {
        bool execute(Manuscript script, float deltaTime);
        string getCommand();
        string getLabel();
        IManuscriptExpression create();
        IManuscriptExpression clone();
        void clear();
    }
}
