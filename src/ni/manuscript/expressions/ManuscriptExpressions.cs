/*
 * Implements the basic statements of the Manuscript engine: label jumps, a conditional jump, a
 * no-op, an inequality test, a block that runs child statements together, a nested script call, a
 * trace placeholder and variable assignment. Each type is made blank by create(), filled from JSON
 * by unSerialize, copied by clone and run by execute, which receives the running Manuscript and
 * the frame time and returns a bool to it. Most operands are variable names resolved through
 * script.getVar on every run. Results land in VarExpression objects that keep values as strings,
 * so comparisons parse text each time.
 */
using ni.serialization;
using ni.utils.math;
using ni.events;
using ni.manuscript.expressions.functions;
using ni.game.based;
using ni.utils;
using UnityEngine;

namespace ni.manuscript.expressions
{
/// <summary>
/// Переход к метке
/// </summary>
public class GotoExpression : BaseExpression
{
    public GotoExpression() : base("goto") {}

    public override IManuscriptExpression create() {
        return new GotoExpression();
    }

    public override IManuscriptExpression clone() {
        GotoExpression ret = (GotoExpression)base.clone();
        ret.myLabelOperand = myLabelOperand;
        return ret;
    }

    public override void serialize( JsonSerializer serializer ) {
        base.serialize(serializer);
        serializer.add("operand1", myLabelOperand);
    }

    public override void unSerialize( JsonSerializer serializer ) {
        // The label is read before the base fields; a missing "operand1" leaves an empty label
        // name.
        myLabelOperand = serializer.getString("operand1", string.Empty);
        base.unSerialize(serializer);
    }

    public override bool execute( Manuscript script, float deltaTime ) {
        // The operand is used directly as the label name, not looked up as a variable. Returns
        // false after the jump whatever gotoLabel reports.
        script.gotoLabel(myLabelOperand);
        return false;
    }

    private string myLabelOperand;
}

/// <summary>
/// if expression
/// </summary>
public class IfExpression : BinaryFunctionExpression
{
    public IfExpression() : base("if") {}

    public override IManuscriptExpression create() {
        return new IfExpression();
    }

    public override IManuscriptExpression clone() {
        IfExpression ret = (IfExpression)base.clone();
        ret.myGoto = myGoto;
        return ret;
    }

    public override void serialize( JsonSerializer serializer ) {
        base.serialize(serializer);
        serializer.add("goto", myGoto);
    }

    public override void unSerialize( JsonSerializer serializer ) {
        myGoto = serializer.getString("goto", string.Empty);
        base.unSerialize(serializer);
    }

    /// <summary>
    /// Вычисляет выражение.
    /// </summary>
    public override bool execute( Manuscript script, float deltaTime ) {
        // Only myVar1 from the binary base is read, and the jump is taken only when its value is
        // exactly the string "true", so "1" or "True" do not jump.
        VarExpression var1 = script.getVar(myVar1);
        if(var1.getValueAsBool()) {
            // When the condition holds, the result of gotoLabel is passed on; otherwise the
            // statement completes with true.
            return script.gotoLabel(myGoto);
        }

        return true;
    }

    private string myGoto;
}

/// <summary>
/// Выполняется всегда
/// </summary>
public class NOPExpression : BaseExpression
{
    public NOPExpression() : base("nope") {}

    public override IManuscriptExpression create() {
        return new NOPExpression();
    }

    /// <summary>
    /// Neither method calls the base, so no base fields are written or read for this type.
    /// </summary>
    public override void serialize( JsonSerializer serializer ) {
    }

    public override void unSerialize( JsonSerializer serializer ) {
    }
}

/// <summary>
/// Не равно выражение
/// </summary>
public class NotEqualsCompareExpression : BinaryFunctionExpression
{
    public NotEqualsCompareExpression() : base("!=") {}

    public override IManuscriptExpression create() {
        return new NotEqualsCompareExpression();
    }

    /// <summary>
    /// Вычисляет выражение.
    /// </summary>
    public override bool execute( Manuscript script, float deltaTime ) {
        VarExpression var1 = script.getVar(myVar1);
        VarExpression var2 = script.getVar(myVar2);
        VarExpression result = script.getVar(myResultVarName);

        // Values are compared as booleans when either side is literally "true" or "false". For
        // example, "true" against "1" gives true != false, so the result is true. Otherwise both
        // sides are parsed as floats, so "2" and "2.0" count as equal.
        if(var1.getValue() == "true" || var2.getValue() == "true" || var1.getValue() == "false" || var2.getValue() == "false") {
            result.setValue(var1.getValueAsBool() != var2.getValueAsBool());
            return true;
        }

        result.setValue(var1.getValueAsFloat() != var2.getValueAsFloat());
        return true;
    }
}

/// <summary>
/// Runs a list of child expressions within one step. In the default mode the first child that
/// returns true ends the block: all children are cleared and true is returned, and children after
/// it are not run on that call. With executeAll every child runs on each call and the block returns
/// true even if none did.
/// </summary>
public class ParallelExecution : BinaryFunctionExpression
{
    public ParallelExecution() : base("parallel") {}

    public override IManuscriptExpression create() {
        return new ParallelExecution();
    }

    public override IManuscriptExpression clone() {
        ParallelExecution ret = (ParallelExecution)base.clone();
        ret.executeAll = executeAll;
        // Each child is cloned one by one, so the copy gets its own child instances rather than
        // references to these.
        if(myCommands.Length > 0) {
            ret.myCommands = new IManuscriptExpression[myCommands.Length];
            for(int i = 0; i < myCommands.Length; ++i) {
                ret.myCommands[i] = myCommands[i].clone();
            }
        }
        return ret;
    }

    public override void serialize( JsonSerializer serializer ) {
        base.serialize(serializer);

        serializer.add("executeAll", executeAll);
        // The "commands" array is only written when there is at least one child; unSerialize
        // leaves myCommands as it was when the key is missing.
        if(myCommands.Length > 0) {
            var arr = serializer.addArray("commands");
            for(int i = 0; i < myCommands.Length; ++i) {
                var expr = myCommands[i];
                expr.serialize(arr.addItem());
            }
        }
    }

    public override void unSerialize( JsonSerializer serializer ) {
        base.unSerialize(serializer);

        executeAll = serializer.getBool("executeAll", false);
        var arr = serializer.getArray("commands");
        if(arr != null) {
            myCommands = new IManuscriptExpression[arr.size()];
            for(int i = 0; i < arr.size(); ++i) {
                JsonSerializer js = arr.getItem(i);

                // createExpression picks the concrete type from the item, and unSerialize then
                // fills that instance from the same item.
                myCommands[i] = Manuscript.createExpression(js);
                myCommands[i].unSerialize(js);
            }
        }
    }

    /// <summary>
    /// Вычисляет выражение.
    /// </summary>
    public override bool execute( Manuscript script, float deltaTime ) {
        // Children run in array order, so an earlier child that finishes stops later ones in the
        // default mode.
        for(int i = 0; i < myCommands.Length; ++i) {
            IManuscriptExpression expr = myCommands[i];
            if(expr.execute(script, deltaTime)) {
                if(executeAll) continue;

                // Clearing every child here lets the block start fresh the next time it runs.
                clear();
                return true;
            }
        }
        // In executeAll mode true is returned even when no child finished, and the children are
        // not cleared.
        if(executeAll) return true;
        return false;
    }

    public override void clear() {
        base.clear();
        for(int i = 0; i < myCommands.Length; ++i) {
            myCommands[i].clear();
        }
    }

    private bool executeAll;
    private IManuscriptExpression[] myCommands = new IManuscriptExpression[0];
}

/// <summary>
/// Выполнит скрипт
/// </summary>
public class ScriptExpression : BaseExpression
{
    public ScriptExpression() : base("script") {}

    public override IManuscriptExpression create() {
        return new ScriptExpression();
    }

    public string getName() {
        return myName;
    }

    public override IManuscriptExpression clone() {
        ScriptExpression ret = (ScriptExpression)base.clone();
        ret.myName = myName;
        // A child script that was already fetched is cloned for the copy instead of handing over
        // the same reference.
        if (myScript != null) {
            ret.myScript = myScript.clone();
        }
        return ret;
    }

    /// <summary>
    /// Only the name is persisted; the running child script is not.
    /// </summary>
    public override void serialize( JsonSerializer serializer ) {
        base.serialize(serializer);
        serializer.add("name", myName);
    }

    public override void unSerialize( JsonSerializer serializer ) {
        myName = serializer.getString("name", string.Empty);
        base.unSerialize(serializer);
    }

    /// <summary>
    /// Вычисляет выражение.
    /// </summary>
    public override bool execute( Manuscript script, float deltaTime ) {
        // The child script is fetched by name and reset only on the first run, or the first run
        // after it finished; between frames the same instance keeps its progress.
        if(myScript == null) {
            myScript = ManuscriptEngine.getScript(myName);
            myScript.reset();
        }

        // The parent link is set only for the duration of this call and removed right after it.
        myScript.setParentScript(script);
        myScript.execute(deltaTime);
        myScript.setParentScript(null);

        // Once the child marks itself for removal, the reference is dropped so a later run fetches
        // and resets it again, and this statement reports true; while the child is still running,
        // false is returned.
        if(myScript.isMarkedToRemove()) {
            myScript = null;
            return true;
        }
        
        return false;
    }

    private string myName;
    private Manuscript myScript;
}

public class TraceExpression : BaseExpression
{
    public TraceExpression() : base("trace") {}

    public override IManuscriptExpression create() {
        return new TraceExpression();
    }

    public override IManuscriptExpression clone() {
        TraceExpression ret = (TraceExpression)base.clone();
        ret.myVar1 = myVar1;
        return ret;
    }

    public override void serialize( JsonSerializer serializer ) {
        base.serialize(serializer);
        serializer.add("operand1", myVar1);
    }

    public override void unSerialize( JsonSerializer serializer ) {
        myVar1 = serializer.getString("operand1", string.Empty);
        base.unSerialize(serializer);
    }

    /// <summary>
    /// Вычисляет выражение.
    /// </summary>
    public override bool execute( Manuscript script, float deltaTime ) {
        // Performs no action and always completes; the stored operand is only kept for
        // serialization and cloning.
        return true;
    }

    private string myVar1;
}

/// <summary>
/// Присваивание переменной значения
/// </summary>
public class VarExpression : BaseExpression
{
    public VarExpression() : base("var") {}

    public override IManuscriptExpression create() {
        return new VarExpression();
    }

    public override IManuscriptExpression clone() {
        VarExpression ret = (VarExpression)base.clone();
        ret.myName = myName;
        ret.myValue = myValue;
        return ret;
    }

    public string getName() {
        return myName;
    }

    public override void serialize( JsonSerializer serializer ) {
        base.serialize(serializer);
        serializer.add("name", myName);
        // A null or empty value is not written, and reading it back yields an empty string, so
        // both cases load as empty.
        if(!string.IsNullOrEmpty(myValue)) {
            serializer.add("value", myValue);
        }
    }

    public override void unSerialize( JsonSerializer serializer ) {
        // A missing name loads as "<noname>" rather than empty.
        myName = serializer.getString("name", "<noname>");
        myValue = serializer.getString("value", string.Empty);
        base.unSerialize(serializer);
    }

    public float getValueAsFloat() {
        return NIMathUtils.ParseToFloat(myValue);
    }
    
    public object getValueAsObject() {
        return myObjectValue;
    }

    /// <summary>
    /// Only the exact string "true" counts as true; "false", "1", "" and null all give false.
    /// </summary>
    public bool getValueAsBool() {
        return myValue == "true";
    }

    public void setValue( string value ) {
        myValue = value;
    }

    public void setValue( float value ) {
        myValue = value.ToString();
    }

    public void setValue( bool value ) {
        myValue = value ? "true" : "false";
    }

    public void setObjectValue( object value ) {
        myObjectValue = value;
    }

    public string getValue() {
        return myValue;
    }

    /// <summary>
    /// Вычисляет выражение.
    /// </summary>
    public override bool execute( Manuscript script, float deltaTime ) {
        // The stored value is first tried as the name of another variable; if one exists its
        // string and object values are copied, otherwise the literal stays. Since the copy
        // overwrites myValue, a later run resolves the copied text as a name instead of the
        // original one.
        VarExpression varExpr = script.getVar(myValue);
        if(varExpr != null) {
            setValue(varExpr.getValue());
            setObjectValue(varExpr.getValueAsObject());
        }

        // The variable is handed to the script whether or not a copy was made.
        script.addVar(this);
        return true;
    }

    private string myName;
    private string myValue;
    /// <summary>
    /// Holds a non-string payload set apart from the string value; functions such as
    /// setObjectActive and removeTutorialObject read it through getValueAsObject.
    /// </summary>
    private object myObjectValue;
}
}
