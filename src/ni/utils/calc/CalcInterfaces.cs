/*
 * Declares a serializable condition that exposes check, an operator string, a CalcVarBase and an
 * IComparable value, and reports changes through DelegateVarChanged between startListen and
 * stopListen. Also declares an expression whose calculate produces a CalcVarBase result.
 */
using System;
using ni.serialization;

namespace ni.utils.calc
{
    public delegate void DelegateVarChanged(ICalcCondition condition);

    //=========================================
    //				ICalcCondition
    //=========================================
    public interface ICalcCondition : ISerializable
    {
        bool check();
        void startListen(DelegateVarChanged varChanged);
        void stopListen();
        string getOp();
        CalcVarBase getCalcVar();
        IComparable getValue();
    }

    public interface ICalcVarExpression
    {
        void calculate();
        CalcVarBase getResult();
    }
}
