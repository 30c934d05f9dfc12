/*
 * Checks the logic manager's variables, calc rules and conditions, each test on a fresh
 * LogicManager so that no test shares state with another. A rule's delegate recomputes its target
 * whenever a source changes, until the rule is removed. An int variable rounds and clamps into its
 * range text. Conditions are built by CalcConditionFabric from an operator and filled from JSON;
 * they report changes to a listener between startListen and stopListen, and they keep their form
 * through a save and reload. Lookups of missing variables and unknown operators raise errors.
 */
using System;
using System.Collections.Generic;
using ni.game.logic;
using ni.serialization;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using Xunit;

public class CalcTests
{
	/// <summary>
	/// Assert.Same on the error's variable name compares instances, so these tests count on
	/// Str.create giving one shared Str for the same text.
	/// </summary>
	private static Str S(string text)
	{
		return Str.create(text);
	}

	[Fact]
	public void RuleRecalculatesItsTargetWhenASourceChanges()
	{
		LogicManager logic = new LogicManager();
		logic.addVariableInt(S("calc.gold"), S("res"), 10);
		logic.addVariableInt(S("calc.wood"), S("res"), 5);
		logic.addVariableFloat(S("calc.total"), S("sum"), 0f);
		// The rule takes gold and wood as its sources and total as its target; its delegate, set
		// next, gives the target's new value as the sum of both read as floats.
		CalcRule rule = logic.addRule(S("total"), new[] { S("calc.gold"), S("calc.wood") }, S("calc.total"));
		rule.delegateCalcFunction = () => TypeConvert.asFloat(logic.getVariableValue(S("calc.gold"))) + TypeConvert.asFloat(logic.getVariableValue(S("calc.wood")));
		List<float> seen = new List<float>();
		logic.getVariable(S("calc.total")).addValueListener((calcVar, oldValue, newValue) => seen.Add(TypeConvert.asFloat(newValue)));

		// Gold goes from 10 to 15, so total is 15 + 5 = 20; wood then goes from 5 to 1, so total
		// is 15 + 1 = 16. The listener sees exactly these two values, one per source change.
		logic.getVariable(S("calc.gold")).inc(5);
		logic.setVariableValue(S("calc.wood"), 1);

		Assert.Equal(16f, TypeConvert.asFloat(logic.getVariableValue(S("calc.total"))));
		Assert.Equal(new[] { 20f, 16f }, seen);
		// Only the two variables added under the group "res" count; total sits under "sum".
		Assert.Equal(2, logic.getVariables(S("res")).Count);

		// Once the rule is removed, a source change no longer reaches the target, which keeps its
		// last value of 16.
		rule.removeRule();
		logic.getVariable(S("calc.gold")).setValue(0);
		Assert.Equal(16f, TypeConvert.asFloat(logic.getVariableValue(S("calc.total"))));
	}

	[Fact]
	public void IntVariableKeepsWholeValuesWithinItsRangeAndResets()
	{
		LogicManager logic = new LogicManager();
		CalcVarBase faith = logic.addVariableInt(S("calc.faith"), S("res"), 3, "0..10");

		// 3 + 2.7 = 5.7 is stored as 6, so an int variable rounds rather than truncates; 6 * 4 =
		// 24 is held at the range's top of 10, and 10 - 20 = -10 at its bottom of 0.
		faith.inc(2.7f);
		Assert.Equal(6, faith.getValue());
		faith.mul(4);
		Assert.Equal(10, faith.getValue());
		faith.dec(20);
		Assert.Equal(0, faith.getValue());
		// setDefaultValue restores the 3 given at creation, which getVariableDefaultValue also
		// reports.
		faith.setDefaultValue();
		Assert.Equal(3, logic.getVariableDefaultValue(S("calc.faith")));
		Assert.Equal(3, faith.getValue());
		// Adding a name that already exists hands back the existing variable instead of a new one.
		Assert.Same(faith, logic.addVariableInt(S("calc.faith"), S("res"), 99));
	}

	[Fact]
	public void ConditionsLoadedThroughTheFabricFollowTheirVariables()
	{
		LogicManager logic = new LogicManager();
		logic.addVariableInt(S("cond.gold"), S("res"), 0);
		logic.addVariableInt(S("cond.wood"), S("res"), 0);
		// The JSON describes gold >= 10 AND wood < 3; the fabric picks the condition's type from
		// "op", and unSerialize fills in its sub-conditions.
		JsonSerializer data = JsonSerializer.createFromText(
			"{\"op\": \"AND\", \"conditions\": [{\"op\": \">=\", \"var\": \"cond.gold\", \"value\": 10}, {\"op\": \"<\", \"var\": \"cond.wood\", \"value\": 3}]}");
		ICalcCondition condition = CalcConditionFabric.create(logic, data.getString("op"));
		condition.unSerialize(data);
		List<ICalcCondition> changed = new List<ICalcCondition>();
		condition.startListen(c => changed.Add(c));

		// Gold 0 fails the first part; gold 10 with wood 0 passes both parts; wood 3 then fails
		// the second part. The listener is called twice over those two changes.
		Assert.False(condition.check());
		logic.setVariableValue(S("cond.gold"), 10);
		Assert.True(condition.check());
		logic.setVariableValue(S("cond.wood"), 3);
		Assert.False(condition.check());
		Assert.Equal(2, changed.Count);

		// After stopListen the listener gets no more calls, even though wood changes back to 0.
		condition.stopListen();
		logic.setVariableValue(S("cond.wood"), 0);
		Assert.Equal(2, changed.Count);

		// The saved text is loaded into a fresh AND condition, which keeps the order of the
		// sub-conditions and, with gold 10 and wood 0, holds.
		JsonSerializer saved = new JsonSerializer();
		condition.serialize(saved);
		ICalcCondition reloaded = CalcConditionFabric.create(logic, "AND");
		reloaded.unSerialize(JsonSerializer.createFromText(saved.serialize()));
		Assert.Equal(new[] { ">=", "<" }, ((AndCondition)reloaded).getConditions().ConvertAll(c => c.getOp()));
		Assert.True(reloaded.check());
	}

	[Theory]
	[InlineData("=", 5, true)]
	[InlineData("<>", 5, false)]
	[InlineData(">", 4, true)]
	[InlineData("<", 6, true)]
	[InlineData(">=", 5, true)]
	[InlineData("<=", 4, false)]
	public void BinaryConditionsCompareTheVariableWithTheirValue(string op, int value, bool expected)
	{
		// With gold at 5: 5 = 5, 5 > 4, 5 < 6 and 5 >= 5 hold, while 5 <> 5 and 5 <= 4 do not.
		LogicManager logic = new LogicManager();
		logic.addVariableInt(S("bin.gold"), S("res"), 5);
		ICalcCondition condition = CalcConditionFabric.create(logic, op);
		// The JSON has no "op": the operator comes only from the fabric, and getOp reports it
		// back.
		condition.unSerialize(JsonSerializer.createFromText("{\"var\": \"bin.gold\", \"value\": " + value + "}"));

		Assert.Equal(expected, condition.check());
		Assert.Equal(op, condition.getOp());
	}

	[Fact]
	public void MissingVariablesAndUnknownOperatorsAreErrors()
	{
		LogicManager logic = new LogicManager();
		ICalcCondition condition = CalcConditionFabric.create(logic, ">");

		// unSerialize looks its variable up at once, so a missing name throws right there, and the
		// exception keeps the name.
		LogicManager.VariableNotFoundException error = Assert.Throws<LogicManager.VariableNotFoundException>(
			() => condition.unSerialize(JsonSerializer.createFromText("{\"var\": \"missing.gold\", \"value\": 1}")));
		Assert.Same(S("missing.gold"), error.myVarName);
		// A rule with a missing source fails the same way, and tryGetVariable gives null for that
		// name. An operator the fabric doesn't know throws ArgumentException.
		Assert.Throws<LogicManager.VariableNotFoundException>(() => logic.addRule(S("r"), new[] { S("missing.wood") }));
		Assert.Null(logic.tryGetVariable(S("missing.wood")));
		Assert.Throws<ArgumentException>(() => CalcConditionFabric.create(logic, "XOR"));
	}
}
