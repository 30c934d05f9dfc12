/*
 * Declares a serializable store of CalcVarBase variables looked up by Str name, with commit,
 * rollback and operation lists keyed by an action tag, and test facades that lead back to a parent
 * context.
 */
using System.Collections.Generic;
using ni.serialization;
using ni.utils.str;

namespace ni.utils.calc.context
{
    //=========================================
    //				ICalcVarContext
    //=========================================
    public interface ICalcVarContext : ISerializable
    {
        void addVariable (CalcVarBase calcVar);
        CalcVarBase getVariable(Str name);
        void commit(Str actionTag);
        void rollback(Str actionTag);
        List<CalcVarOperation> getOperations(Str actionTag);
        ICalcVarContext createTestFacade(ICalcVarContext parentContext);
        ICalcVarContext getParentContext();
    }
}
