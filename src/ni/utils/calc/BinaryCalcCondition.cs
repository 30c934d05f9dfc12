/*
 * Base for conditions that compare one calc variable with a fixed value. Subclasses supply check,
 * while this class holds the operator name, keeps one change listener on the variable and handles
 * JSON save and load.
 */
using System;
using ni.game.logic;
using ni.serialization;

namespace ni.utils.calc
{
	public abstract class BinaryCalcCondition : ICalcCondition
	{
		private readonly LogicManager myLogicManager;
		private readonly string myOp;
		private CalcVarBase myCalcVar;
		private IComparable myValue;
		/// <summary>
		/// The variable the listener is attached to, kept apart from myCalcVar so that stopListen
		/// detaches from the right variable even after unSerialize replaces myCalcVar.
		/// </summary>
		private CalcVarBase myListenedVar;
		private ulong myListenerId;

		protected BinaryCalcCondition(LogicManager logicManager, CalcVarBase var, IComparable value, string op) : this(logicManager, op)
		{
			myCalcVar = var;
			myValue = value;
		}

		protected BinaryCalcCondition(LogicManager logicManager, string op)
		{
			myLogicManager = logicManager;
			myOp = op;
		}

		public abstract bool check();

		public string getOp()
		{
			return myOp;
		}

		public CalcVarBase getCalcVar()
		{
			return myCalcVar;
		}

		public IComparable getValue()
		{
			return myValue;
		}

		public void startListen(DelegateVarChanged varChanged)
		{
			// Drops any earlier listener first, so repeated calls leave at most one attached.
			stopListen();
			myListenedVar = myCalcVar;
			myListenerId = myCalcVar.addValueListener(delegate(CalcVarBase calcVar, IComparable oldValue, IComparable newValue)
			{
				varChanged(this);
			});
		}

		public void stopListen()
		{
			if (myListenedVar != null)
			{
				myListenedVar.removeValueListener(myListenerId);
				myListenedVar = null;
			}
		}

		public void serialize(JsonSerializer serializer)
		{
			serializer.add("op", myOp);
			serializer.add("var", myCalcVar.getName());
			serializer.add("value", myValue);
		}

		public void unSerialize(JsonSerializer serializer)
		{
			myCalcVar = myLogicManager.getVariable(serializer.getStr("var"));
			// The value is always read back as a float, whatever type was saved.
			myValue = serializer.getFloat("value");
		}
	}
}
