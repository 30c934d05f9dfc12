/*
 * Checks CalcVarsContext, which is filled from a JSON list of variables and actions, applies an
 * action's operations on commit and takes them back on rollback. Load builds a fresh context for
 * each test, and Value reads a variable as a float.
 */
using ni.serialization;
using ni.utils.calc;
using ni.utils.calc.context;
using ni.utils.math;
using ni.utils.str;
using Xunit;

public class CalcContextTests
{
	// A context with its own variables: "buy" adds the price times the count to the spent gold, "reset" sets the count.
	private static CalcVarsContext Load()
	{
		CalcVarsContext context = new CalcVarsContext();
		context.unSerialize(JsonSerializer.createFromText(@"{""vars"": [
			{""action"": ""newvar"", ""var"": ""spent"", ""value"": ""0""},
			{""action"": ""newvar"", ""var"": ""price"", ""value"": ""3""},
			{""action"": ""newvar"", ""var"": ""count"", ""value"": ""2""},
			{""action"": ""buy"", ""op"": ""add"", ""var"": ""spent"", ""value"": ""1"", ""linkMul"": ""price"", ""tempMul"": ""count""},
			{""action"": ""reset"", ""op"": ""set"", ""var"": ""count"", ""value"": ""5""}
		]}"));
		return context;
	}

	private static float Value(CalcVarsContext context, string name)
	{
		return TypeConvert.asFloat(context.getVariable(Str.create(name)).getValue());
	}

	[Fact]
	public void ACommitAppliesTheActionsOperationsAndARollbackTakesThemBack()
	{
		CalcVarsContext context = Load();

		context.commit(Str.create("buy"));
		// buy adds 1 times price 3 times count 2 to spent: 1 × 3 × 2 = 6.
		Assert.Equal(6f, Value(context, "spent"));
		context.rollback(Str.create("buy"));
		Assert.Equal(0f, Value(context, "spent"));
		// An operation written as "add" reads back as "inc".
		Assert.Equal("inc", context.getOperations(Str.create("buy"))[0].getOp());
	}

	[Fact]
	public void ARollbackAfterNestedCommitsTakesBackOnlyOne()
	{
		CalcVarsContext context = Load();

		context.commit(Str.create("buy"));
		context.commit(Str.create("buy"));
		context.rollback(Str.create("buy"));
		// Two commits make 12; one rollback takes back 6 and leaves 6.
		Assert.Equal(6f, Value(context, "spent"));

		// A set is not taken back.
		context.commit(Str.create("reset"));
		context.rollback(Str.create("reset"));
		Assert.Equal(5f, Value(context, "count"));
	}

	[Fact]
	public void ATestFacadeWorksOnCopiesOfTheVariables()
	{
		CalcVarsContext context = Load();
		ICalcVarContext facade = context.createTestFacade(null);

		facade.commit(Str.create("buy"));
		Assert.Equal(6f, TypeConvert.asFloat(facade.getVariable(Str.create("spent")).getValue()));
		// The context's own spent stays 0 after the facade's commit.
		Assert.Equal(0f, Value(context, "spent"));
	}
}
