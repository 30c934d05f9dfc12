/*
 * Combines child conditions with a logical AND. check passes only when every child passes, and it
 * stops at the first child that fails. Listening is forwarded to each child. The children are
 * written to and read from a "conditions" JSON array, and each child is rebuilt through
 * CalcConditionFabric from its own "op" field.
 */
using System;
using System.Collections.Generic;
using ni.game.logic;
using ni.serialization;

namespace ni.utils.calc
{
	public class AndCondition : ICalcCondition
	{
		private readonly LogicManager myLogicManager;
		private readonly List<ICalcCondition> myConditions = new List<ICalcCondition>();

		public AndCondition(LogicManager logicManager)
		{
			myLogicManager = logicManager;
		}

		public List<ICalcCondition> getConditions()
		{
			return myConditions;
		}

		public string getOp()
		{
			return "AND";
		}

		/// <summary>
		/// Has no variable or value of its own, so both getters return null.
		/// </summary>
		public CalcVarBase getCalcVar()
		{
			return null;
		}

		public IComparable getValue()
		{
			return null;
		}

		public void startListen(DelegateVarChanged varChanged)
		{
			for (int i = 0; i < myConditions.Count; i++)
			{
				myConditions[i].startListen(varChanged);
			}
		}

		public void stopListen()
		{
			for (int i = 0; i < myConditions.Count; i++)
			{
				myConditions[i].stopListen();
			}
		}

		public bool check()
		{
			for (int i = 0; i < myConditions.Count; i++)
			{
				if (!myConditions[i].check())
				{
					return false;
				}
			}
			// An empty list passes, as there is nothing to fail.
			return true;
		}

		public void serialize(JsonSerializer serializer)
		{
			serializer.add("op", getOp());
			JsonSerializer.Array children = serializer.addArray("conditions");
			for (int i = 0; i < myConditions.Count; i++)
			{
				myConditions[i].serialize(children.addItem());
			}
		}

		public void unSerialize(JsonSerializer serializer)
		{
			JsonSerializer.Array children = serializer.getArray("conditions");
			// A missing array leaves the list as it is, and loaded children are appended after any
			// that are already present.
			if (children != null)
			{
				for (int i = 0; i < children.size(); i++)
				{
					JsonSerializer child = children.getItem(i);
					ICalcCondition condition = CalcConditionFabric.create(myLogicManager, child.getString("op"));
					condition.unSerialize(child);
					myConditions.Add(condition);
				}
			}
		}
	}
}
