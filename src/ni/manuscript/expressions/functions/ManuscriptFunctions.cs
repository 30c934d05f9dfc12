/*
 * Implements the game-facing statements of the Manuscript engine: commands for sound, tutorial,
 * text, objects, screen shading, dialogs, profile values and calc variables, plus waits that hold
 * a script until a condition, an action event or a click. Most operands are names passed to
 * script.getVar, whose string or object value is read at run time. Calc variables are looked up
 * first in Globals.MainLogic and then in Globals.ModeLogic. The waiting statements return false
 * while pending and true once done, keep their progress in instance fields across calls, and most
 * reset it through clear() when they finish. Timeouts and delays are written in milliseconds and
 * kept in seconds.
 */
using ni.utils.math;
using ni.game.tutorial;
using ni.serialization;
using ni.utils.str;
using ni.game.based;
using UnityEngine;
using ni.manuscript;
using ni.game.gameresources.events;
using ni.events;
using ni.game.based.ui;
using ni.game.based.text;
using ni.utils.calc;
using ni.game.gameresources;
using AppGlobals;
using App.Data;

namespace ni.manuscript.expressions.functions
{
public class RemoveSoundExpression : BaseExpression
{
    public RemoveSoundExpression () : base("removeSound") {}

    public override IManuscriptExpression create() {
        return new RemoveSoundExpression();
    }

    public override IManuscriptExpression clone() {
        RemoveSoundExpression ret = (RemoveSoundExpression)base.clone();
        ret.myName = myName;
        return ret;
    }

    public override void serialize( JsonSerializer serializer ) {
        base.serialize(serializer);
        serializer.add("name", myName);
    }

    public override void unSerialize( JsonSerializer serializer ) {
        myName = serializer.getString("name", string.Empty);
        base.unSerialize(serializer);
    }

    /// <summary>
    /// The stored name goes straight to StopSound without a variable lookup, and the statement
    /// completes at once.
    /// </summary>
    public override bool execute( Manuscript script, float deltaTime ) {
        Globals.Objects.StopSound(myName);
        return true;
    }

    private string myName;
}

public class RemoveTutorialArrow : BinaryFunctionExpression
{
    public RemoveTutorialArrow() : base("removeTutorialArrow") {}

    public override IManuscriptExpression create() {
        return new RemoveTutorialArrow();
    }

    /// <summary>
    /// Ignores its operands, removes the tutorial arrow and completes immediately.
    /// </summary>
    public override bool execute( Manuscript script, float deltaTime ) {
        TutorialManager.removeArrow();
        return true;
    }
}

public class RemoveTutorialObject : BinaryFunctionExpression
{
    public RemoveTutorialObject() : base("removeTutorialObject") {}

    public override IManuscriptExpression create() {
        return new RemoveTutorialObject();
    }

    public override bool execute( Manuscript script, float deltaTime ) {
        VarExpression var1 = script.getVar(myVar1);

        // An Events.Entity payload is handed to removeObject as such; any other payload goes
        // through the BaseObject cast, which yields null for other types, and that result is
        // passed on as is.
        Events.Entity anim = var1.getValueAsObject() as Events.Entity;
        if (anim != null) {
            TutorialManager.removeObject(anim);
            return true;
        }
        
        BaseObject obj = var1.getValueAsObject() as BaseObject;
        TutorialManager.removeObject(obj);
        return true;
    }
}

/// <summary>
/// Устанавливает значение для калк переменной
/// </summary>
public class SetCalcVar : BinaryFunctionExpression
{
    public SetCalcVar() : base("setCalcVar") {}

    public override IManuscriptExpression create() {
        return new SetCalcVar();
    }

    public override IManuscriptExpression clone() {
        SetCalcVar ret = (SetCalcVar)base.clone();
        ret.myCalcVar = myCalcVar;
        return ret;
    }

    public override void serialize( JsonSerializer serializer ) {
        base.serialize(serializer);
        serializer.add("calcvar", myCalcVar);
    }

    public override void unSerialize( JsonSerializer serializer ) {
        myCalcVar = serializer.getString("calcvar", string.Empty);
        base.unSerialize(serializer);
    }

    public override bool execute( Manuscript script, float deltaTime ) {
        // myCalcVar names a script variable whose value is the calc variable's name; e.g. if that
        // variable holds "score", the lookup uses Str "score", first in MainLogic and then in
        // ModeLogic.
        VarExpression calcVarName = script.getVar(myCalcVar);
        Str short_calcVarName = Str.create(calcVarName.getValue());
        CalcVarBase calcVar = Globals.MainLogic.getVariable(short_calcVarName);
        if(calcVar == null) calcVar = Globals.ModeLogic.getVariable(short_calcVarName);

        // The result variable receives the old value as a float before any write, so one step both
        // reads the calc variable and optionally replaces it.
        VarExpression myResult = script.getVar(myResultVarName);
        myResult.setValue(TypeConvert.asFloat(calcVar.getValue()));

        VarExpression myTo = script.getVar(myVar1);
        // The write is skipped when myVar1 does not name an existing script variable, leaving the
        // statement a pure read.
        if(myTo != null) calcVar.setValue(myTo.getValueAsFloat());

        return true;
    }

    private string myCalcVar;
}

/// <summary>
/// Включает/выключает объект
/// </summary>
public class SetObjectActive : BinaryFunctionExpression
{
    public SetObjectActive() : base("setObjectActive") {}

    public override IManuscriptExpression create() {
        return new SetObjectActive();
    }

    public override bool execute( Manuscript script, float deltaTime ) {
        VarExpression var1 = script.getVar(myVar1);
        VarExpression var2 = script.getVar(myVar2);
        BaseObject obj = var1.getValueAsObject() as BaseObject;

        // A payload that is not a BaseObject is treated as an App.Caching.Entity, and the Animator
        // of its MeshAnimation component is switched instead.
        if(obj == null) {
            App.Caching.Entity entity = var1.getValueAsObject() as App.Caching.Entity;
            MeshAnimation cao = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            obj = cao.Animator;
        }

        // The object is turned on only when var2 holds exactly "true"; any other value turns it
        // off.
        obj.setActive(var2.getValueAsBool());
        return true;
    }
}

public class SetTextFunction : BinaryFunctionExpression
{
    public SetTextFunction() : base("setTextFunction") {}

    public override IManuscriptExpression create() {
        return new SetTextFunction();
    }
    
    public override bool execute( Manuscript script, float deltaTime ) {
        VarExpression var1 = script.getVar(myVar1);
        VarExpression var2 = script.getVar(myVar2);
        // Here var1 holds a child name that is searched for deeply, not an object. A missing child
        // ends the step with true and no change, and a child without TextObjectTMP is skipped the
        // same way.
        Transform childTransform = BaseObject._findChildByNameDeep(var1.getValue());
        if(childTransform == null) return true;
        TextObjectTMP textObject = childTransform.GetComponent<TextObjectTMP>();
        if(textObject != null) {
            textObject.setText(var2.getValue());
        }
        return true;
    }
}

public class SetTextObject : BinaryFunctionExpression
{
    public SetTextObject() : base("setTextObject") {}

    public override IManuscriptExpression create() {
        return new SetTextObject();
    }
    /// <summary>
    /// Вычисляет выражение.
    /// </summary>
    public override bool execute( Manuscript script, float deltaTime ) {
        VarExpression var1 = script.getVar(myVar1);
        VarExpression var2 = script.getVar(myVar2);
        // Unlike setTextFunction, the payload itself is cast to BaseObject; the text is var2's
        // string value.
        TextObjectTMP textObject = ((BaseObject)var1.getValueAsObject()).GetComponent<TextObjectTMP>();
        if(textObject != null) {
            textObject.setText(var2.getValue());
        }
        return true;
    }
}

/// <summary>
/// Запускает затемнение экрана и ждет его окончания
/// </summary>
public class ShadingInScreen : BaseFunctionExpression
{
    public ShadingInScreen() : base("shadingInScreen") {}

    public override IManuscriptExpression create() {
        return new ShadingInScreen();
    }

    /// <summary>
    /// Resets both flags so the next run starts a new tween.
    /// </summary>
    public override void clear() {
        myCompleted = false;
        myStarted = false;
    }

    public override bool execute( Manuscript script, float deltaTime ) {
        // Works in three phases across calls: the first starts the tween and returns false, later
        // calls return false until the tween callback sets myCompleted, and the call after that
        // resets the flags and returns true.
        if(myCompleted) {
            clear();
            return true;
        }

        if(myStarted) return false;
        myStarted = true;

        Globals.Levels.createShadingTween(delegate {
            myCompleted = true;
        });
        
        return false;
    }

    private bool myCompleted;
    private bool myStarted;
}

/// <summary>
/// Убирает затемнение экрана
/// </summary>
public class ShadingOutScreen : BaseFunctionExpression
{
    public ShadingOutScreen() : base("shadingOutScreen") {}

    public override IManuscriptExpression create() {
        return new ShadingOutScreen();
    }

    /// <summary>
    /// Starts the reverse tween and completes at once, without waiting for it to finish, unlike
    /// shadingInScreen.
    /// </summary>
    public override bool execute( Manuscript script, float deltaTime ) {
        Globals.Levels.createUnshadingTween();
        return true;
    }
}

/// <summary>
/// Выполняет диалог
/// </summary>
public class StartDialog : BinaryFunctionExpression
{
    public StartDialog() : base("startDialog") {}

    public override IManuscriptExpression create() {
        return new StartDialog();
    }

    public override IManuscriptExpression clone() {
        StartDialog ret = (StartDialog)base.clone();
        ret.myDialogName = myDialogName;
        return ret;
    }

    public override void serialize( JsonSerializer serializer ) {
        base.serialize(serializer);
        serializer.add("name", myDialogName);
    }

    public override void unSerialize( JsonSerializer serializer ) {
        myDialogName = serializer.getString("name", string.Empty);
        base.unSerialize(serializer);
    }

    public override bool execute( Manuscript script, float deltaTime ) {
        LevelObject level = LevelObject.getLevelObject();
        // Without a level object the dialog is skipped and the step completes.
        if(level == null) return true;
        
        // The dialog is started only once per run; the callback flips both flags when it ends, and
        // until then each call falls through and returns false.
        if(!myIsDialogWorking && !myIsDialogEnded) {
            myIsDialogWorking = true;
            Globals.GetBootManager().processDialog(level.getDialog(myDialogName), delegate {
                myIsDialogWorking = false;
                myIsDialogEnded = true;
            });
        }
        
        // Completion is reported on the first call after the callback, and the flag is cleared
        // there so a later run can start the dialog again.
        if(myIsDialogEnded) {
            myIsDialogEnded = false;
            return true;
        }
        // myIsDialogEnded is always false at this point, so this line returns false.
        return myIsDialogEnded;
    }

    private string myDialogName;
    private bool myIsDialogWorking;
    private bool myIsDialogEnded;
}

/// <summary>
/// Ждет пока выполнится значение у калк варса и туда запишет новое значение
/// </summary>
public class WaitAndSetForCalcVar : BinaryFunctionExpression
{
    public WaitAndSetForCalcVar() : base("waitAndSetForCalcVar") {}

    public override IManuscriptExpression create() {
        return new WaitAndSetForCalcVar();
    }

    public override IManuscriptExpression clone() {
        WaitAndSetForCalcVar ret = (WaitAndSetForCalcVar)base.clone();
        ret.myGoto = myGoto;
        ret.myTimeout = myTimeout;
        ret.myTimeoutFloat = myTimeoutFloat;
        // The elapsed timer is set to zero so the copy waits from the start.
        ret.myCurrentTimeout = 0;

        ret.myOp = myOp;
        ret.myCalcVar = myCalcVar;
        ret.myValue = myValue;
        ret.myNewValue = myNewValue;
        return ret;
    }

    /// <summary>
    /// goto and timeout are written only when set, while the four operand names are always written.
    /// </summary>
    public override void serialize( JsonSerializer serializer ) {
        base.serialize(serializer);

        if(!string.IsNullOrEmpty(myGoto)) 
            serializer.add("goto", myGoto);

        if(!string.IsNullOrEmpty(myTimeout)) 
            serializer.add("timeout", myTimeout);
        
        serializer.add("op", myOp);
        serializer.add("calcvar", myCalcVar);
        serializer.add("value", myValue);
        serializer.add("newValue", myNewValue);
    }

    public override void unSerialize( JsonSerializer serializer ) {
        myOp = serializer.getString("op", string.Empty);
        myCalcVar = serializer.getString("calcvar", string.Empty);
        myValue = serializer.getString("value", string.Empty);
        myNewValue = serializer.getString("newValue", string.Empty);

        myGoto = serializer.getString("goto", string.Empty);
        myTimeout = serializer.getString("timeout", string.Empty);

        if(string.IsNullOrEmpty(myTimeout)) {
            myTimeoutFloat = float.MaxValue;
        } else {
            // The timeout is given in milliseconds and kept in seconds; "2500" becomes 2.5.
            // Without one the limit is float.MaxValue, so in practice only the condition ends the
            // wait.
            myTimeoutFloat = NIMathUtils.ParseToFloat(myTimeout) / 1000;
        }
        
        base.unSerialize(serializer);
    }

    /// <summary>
    /// clear runs only when true is returned, so the timer keeps accumulating over pending calls
    /// and restarts for the next run; a false from gotoLabel leaves it as it is.
    /// </summary>
    public override bool execute( Manuscript script, float deltaTime ) {
        bool ret = _execute(script, deltaTime);
        if(ret) {
            clear();
        }
        return ret;
    }

    /// <summary>
    /// op and value are names of script variables, not literals. The calc value and the value are
    /// compared as floats; e.g. op "==" with a calc value of 3 and a value of "3.0" succeeds. An
    /// operator outside these six never succeeds, so such a wait can only end by timeout.
    /// </summary>
    private bool setIfOperationSuccess(Manuscript script, CalcVarBase calcVar) {
        VarExpression value = script.getVar(myValue);
        VarExpression op = script.getVar(myOp);
        switch(op.getValue()) {
            case "==":
                if(TypeConvert.asFloat(calcVar.getValue()) == value.getValueAsFloat()) return true;
                break;
            case "!=":
                if(TypeConvert.asFloat(calcVar.getValue()) != value.getValueAsFloat()) return true;
                break;
            case ">=":
                if(TypeConvert.asFloat(calcVar.getValue()) >= value.getValueAsFloat()) return true;
                break;
            case "<=":
                if(TypeConvert.asFloat(calcVar.getValue()) <= value.getValueAsFloat()) return true;
                break;
            case ">":
                if(TypeConvert.asFloat(calcVar.getValue()) > value.getValueAsFloat()) return true;
                break;
            case "<":
                if(TypeConvert.asFloat(calcVar.getValue()) < value.getValueAsFloat()) return true;
                break;
        }

        return false;
    }

    public bool _execute( Manuscript script, float deltaTime ) {
        VarExpression calcVarName = script.getVar(myCalcVar);
        Str strCalcVarName = Str.create(calcVarName.getValue());
        CalcVarBase calcVar = Globals.MainLogic.getVariable(strCalcVarName);
        if(calcVar == null) calcVar = Globals.ModeLogic.getVariable(strCalcVarName);

        // When the condition holds, the calc variable is overwritten with the float of newValue
        // and the wait ends in the same call.
        if(setIfOperationSuccess(script, calcVar)) {
            VarExpression newValue = script.getVar(myNewValue);
            calcVar.setValue(newValue.getValueAsFloat());
            return true;
        }

        // Time accrues only on calls where the condition failed. After the limit, the label whose
        // name is held by the goto variable is jumped to if one is given; otherwise the wait
        // simply ends.
        myCurrentTimeout += deltaTime;
        if(myCurrentTimeout >= myTimeoutFloat) {
            if(!string.IsNullOrEmpty(myGoto)) {
                VarExpression go = script.getVar(myGoto);
                return script.gotoLabel(go.getValue());
            }
            return true;
        }
        return false;
    }
    
    public override void clear() {
        base.clear();
        myCurrentTimeout = 0;
    }
    
    private string myGoto;
    private string myTimeout;
    private float myTimeoutFloat;
    private float myCurrentTimeout;

    private string myOp;
    private string myCalcVar;
    private string myValue;
    private string myNewValue;
}

/// <summary>
/// Ждет наступления действия
/// </summary>
public class WaitForAction : BinaryFunctionExpression
{
    public WaitForAction() : base("waitForAction") {}

    public override IManuscriptExpression create() {
        return new WaitForAction();
    }

    public override IManuscriptExpression clone() {
        WaitForAction ret = (WaitForAction)base.clone();
        ret.myGoto = myGoto;
        ret.myAction = myAction;
        ret.myTimeout = myTimeout;
        ret.myTimeoutFloat = myTimeoutFloat;
        return ret;
    }

    public override void serialize( JsonSerializer serializer ) {
        base.serialize(serializer);
        serializer.add("action", myAction);

        if(!string.IsNullOrEmpty(myGoto)) {
            serializer.add("goto", myGoto);
        }

        if(!string.IsNullOrEmpty(myTimeout)) {
            serializer.add("timeout", myTimeout);
        }
    }

    public override void unSerialize( JsonSerializer serializer ) {
        myGoto = serializer.getString("goto", string.Empty);
        myAction = serializer.getString("action", string.Empty);

        myTimeout = serializer.getString("timeout", string.Empty);
        if(string.IsNullOrEmpty(myTimeout)) {
            myTimeoutFloat = float.MaxValue;
        } else {
            myTimeoutFloat = NIMathUtils.ParseToFloat(myTimeout) / 1000;
        }
        base.unSerialize(serializer);
    }

    /// <summary>
    /// Метод, который будет вызван, если у нас активно ожидание
    /// нужного события
    /// </summary>
    private void eventHandler( ActionEvent evt ) {
        // Called for every ActionEvent while the listener is registered; events whose check fails
        // against the recorded action name are ignored. For a matching event, its target, when
        // present, becomes the object value of the result variable.
        if(!evt.check(myActionName)) return;
        myCaught = true;
        if(evt.myTarget != null) {
            VarExpression setResultVar = myScript.getVar(myResultVarName);
            setResultVar.setObjectValue(evt.myTarget);
        }
    }

    /// <summary>
    /// Вычисляет выражение.
    /// </summary>
    public override bool execute( Manuscript script, float deltaTime ) {
        // Time is added first, and the timeout check comes before the caught check, so a timeout
        // ends the wait with true and without the goto even if the action arrived that frame.
        myCurrentTimeout += deltaTime;
        if(myCurrentTimeout >= myTimeoutFloat) {
            clear();
            return true;
        }
        
        if(myCaught) {
            // clear unregisters the listener before any jump, so no further events reach this
            // instance.
            clear();
            if(!string.IsNullOrEmpty(myGoto)) {
                VarExpression go = script.getVar(myGoto);
                return script.gotoLabel(go.getValue());
            }
            return true;
        }

        // On the first pending call the action name is resolved once from its variable, the script
        // is kept for the handler, and the timer restarts from zero, dropping the time added
        // above.
        if(!myHasListener) {
            myHasListener = true;
            myCurrentTimeout = 0;
            VarExpression action = script.getVar(myAction);
            myActionName = action.getValue();
            myScript = script;
            myListenerHolder = Globals.Events.registerListener<ActionEvent>(eventHandler);
        }
        return false;
    }

    /// <summary>
    /// Unregisters the listener if present and forgets the script; the timer is not reset here but
    /// when the next listener is registered.
    /// </summary>
    public override void clear() {
        base.clear();
        
        if(myListenerHolder != null) {
            myListenerHolder.unlisten();
            myListenerHolder = null;
        }
        myCaught = false;
        myHasListener = false;
        myScript = null;
    }
    
    private string myGoto;
    private string myAction;
    private string myTimeout;
    private float myTimeoutFloat;

    private string myActionName;
    private bool myHasListener;
    private bool myCaught;
    /// <summary>
    /// Holds the registration so clear can remove it; null while not listening.
    /// </summary>
    private IListenerHolder myListenerHolder;
    private float myCurrentTimeout;
    /// <summary>
    /// The script of the run that registered the listener, used by eventHandler, which receives no
    /// script of its own.
    /// </summary>
    private Manuscript myScript;
}

/// <summary>
/// Ждет пока выполнится значение
/// </summary>
public class WaitForCalcVar : BinaryFunctionExpression
{
    public WaitForCalcVar() : base("waitForCalcVar") {}

    public override IManuscriptExpression create() {
        return new WaitForCalcVar();
    }

    public override IManuscriptExpression clone() {
        WaitForCalcVar ret = (WaitForCalcVar)base.clone();
        ret.myGoto = myGoto;
        ret.myTimeout = myTimeout;
        ret.myTimeoutFloat = myTimeoutFloat;
        ret.myOp = myOp;
        ret.myCalcVar = myCalcVar;
        ret.myValue = myValue;
        return ret;
    }

    public override void serialize( JsonSerializer serializer ) {
        base.serialize(serializer);

        if(!string.IsNullOrEmpty(myGoto)) 
            serializer.add("goto", myGoto);

        if(!string.IsNullOrEmpty(myTimeout)) 
            serializer.add("timeout", myTimeout);
        
        serializer.add("op", myOp);
        serializer.add("calcvar", myCalcVar);
        serializer.add("value", myValue);
    }

    public override void unSerialize( JsonSerializer serializer ) {
        myOp = serializer.getString("op", string.Empty);
        myCalcVar = serializer.getString("calcvar", string.Empty);
        myValue = serializer.getString("value", string.Empty);

        myGoto = serializer.getString("goto", string.Empty);
        myTimeout = serializer.getString("timeout", string.Empty);

        if(string.IsNullOrEmpty(myTimeout)) {
            myTimeoutFloat = float.MaxValue;
        } else {
            myTimeoutFloat = NIMathUtils.ParseToFloat(myTimeout) / 1000;
        }
        
        base.unSerialize(serializer);
    }

    public override bool execute( Manuscript script, float deltaTime ) {
        bool ret = _execute(script, deltaTime);
        if(ret) {
            clear();
        }
        return ret;
    }
    
    /// <summary>
    /// Same check as waitAndSetForCalcVar but without writing a new value; the calc variable is
    /// only read.
    /// </summary>
    public bool _execute( Manuscript script, float deltaTime ) {
        VarExpression calcVarName = script.getVar(myCalcVar);
        Str short_calcVarName = Str.create(calcVarName.getValue());
        CalcVarBase calcVar = Globals.MainLogic.getVariable(short_calcVarName);
        if(calcVar == null) calcVar = Globals.ModeLogic.getVariable(short_calcVarName);

        VarExpression value = script.getVar(myValue);
        VarExpression op = script.getVar(myOp);
        // Each operator compares the calc value and the value as floats; an operator outside these
        // six falls through to the timeout path.
        switch(op.getValue()) {
            case "==":
                if(TypeConvert.asFloat(calcVar.getValue()) == value.getValueAsFloat()) return true;
                break;
            case "!=":
                if(TypeConvert.asFloat(calcVar.getValue()) != value.getValueAsFloat()) return true;
                break;
            case ">=":
                if(TypeConvert.asFloat(calcVar.getValue()) >= value.getValueAsFloat()) return true;
                break;
            case "<=":
                if(TypeConvert.asFloat(calcVar.getValue()) <= value.getValueAsFloat()) return true;
                break;
            case ">":
                if(TypeConvert.asFloat(calcVar.getValue()) > value.getValueAsFloat()) return true;
                break;
            case "<":
                if(TypeConvert.asFloat(calcVar.getValue()) < value.getValueAsFloat()) return true;
                break;
        }

        // Time accrues only while the condition fails; at the limit the goto variable's value is
        // used as the label if given, else the wait ends with true.
        myCurrentTimeout += deltaTime;
        if(myCurrentTimeout >= myTimeoutFloat) {
            if(!string.IsNullOrEmpty(myGoto)) {
                VarExpression go = script.getVar(myGoto);
                return script.gotoLabel(go.getValue());
            }
            return true;
        }
        return false;
    }

    public override void clear() {
        base.clear();
        myCurrentTimeout = 0;
    }
    
    private string myGoto;
    private string myTimeout;
    private float myTimeoutFloat;
    private float myCurrentTimeout;

    private string myOp;
    private string myCalcVar;
    private string myValue;
}

/// <summary>
/// Ждет нажатия клавиши (пропуск диалога)
/// </summary>
public class WaitForClick : BinaryFunctionExpression
{
    public WaitForClick() : base("waitForClick") {}

    public override IManuscriptExpression create() {
        return new WaitForClick();
    }

    public override IManuscriptExpression clone() {
        WaitForClick ret = (WaitForClick)base.clone();
        ret.myGoto = myGoto;
        ret.myTimeout = myTimeout;
        ret.myDelay = myDelay;
        ret.myTimeoutFloat = myTimeoutFloat;
        ret.myDelayFloat = myDelayFloat;
        return ret;
    }

    public override void serialize( JsonSerializer serializer ) {
        base.serialize(serializer);

        if(!string.IsNullOrEmpty(myGoto)) 
            serializer.add("goto", myGoto);

        if(!string.IsNullOrEmpty(myTimeout)) 
            serializer.add("timeout", myTimeout);

        if(!string.IsNullOrEmpty(myDelay)) 
            serializer.add("delay", myDelay);
    }

    /// <summary>
    /// Delay and timeout are converted from milliseconds once here, so the string fields matter
    /// only when saving again.
    /// </summary>
    public override void unSerialize( JsonSerializer serializer ) {
        myGoto = serializer.getString("goto", string.Empty);
        myTimeout = serializer.getString("timeout", string.Empty);
        myDelay = serializer.getString("delay", string.Empty);

        if(string.IsNullOrEmpty(myTimeout)) {
            myTimeoutFloat = float.MaxValue;
        } else {
            myTimeoutFloat = NIMathUtils.ParseToFloat(myTimeout) / 1000;
        }

        if(string.IsNullOrEmpty(myDelay)) {
            myDelayFloat = defaultDelay;
        } else {
            myDelayFloat = NIMathUtils.ParseToFloat(myDelay) / 1000;
        }
        
        base.unSerialize(serializer);
    }

    /// <summary>
    /// Вычисляет выражение.
    /// </summary>
    public override bool execute( Manuscript script, float deltaTime ) {
        // A grace delay runs first. For example, delay "500" with 0.2 s frames returns false on
        // three calls (counter 0, 0.2, 0.4), and clicks are checked from the fourth, once the
        // counter has reached 0.6.
        if (myCurrentDelay < myDelayFloat) {
            myCurrentDelay += deltaTime;
            return false;
        }
        // While the static flag is off, every instance waits here without advancing its timeout.
        if (!isWaitingAllowed) {
            return false;
        }

        var input = Globals.Windows;
        // Any click reported by Globals.Windows ends the wait and resets both timers.
        if(input.isAnyClicked()) {
            clear();
            return true;
        }
        
        myCurrentTimeout += deltaTime;
        if(myCurrentTimeout >= myTimeoutFloat) {
            if(!string.IsNullOrEmpty(myGoto)) {
                VarExpression go = script.getVar(myGoto);
                // The goto variable is read before clear, and the timers are reset whether or not
                // the jump succeeds.
                clear();
                return script.gotoLabel(go.getValue());
            }
            clear();
            return true;
        }
        return false;
    }

    public override void clear() {
        base.clear();
        myCurrentTimeout = 0;
        myCurrentDelay = 0;
    }

    /// <summary>
    /// Static, so switching it off pauses click waiting in every instance at once.
    /// </summary>
    public static bool isWaitingAllowed = true;
    
    private string myGoto;
    private string myTimeout;
    private string myDelay;
    private float myTimeoutFloat;
    private float myDelayFloat;
    private float myCurrentTimeout;
    private float myCurrentDelay;
    /// <summary>
    /// Grace period in seconds, used when no "delay" is given.
    /// </summary>
    private const float defaultDelay = 0.75f;
}

public class WriteUserProfileBool : BinaryFunctionExpression
{
    public WriteUserProfileBool() : base("writeUserProfileBool") {}

    public override IManuscriptExpression create() {
        return new WriteUserProfileBool();
    }

    /// <summary>
    /// var1's string is the profile key, and var2 counts as true only when it is exactly "true";
    /// the tracker is saved right after each write.
    /// </summary>
    public override bool execute( Manuscript script, float deltaTime ) {
        VarExpression key = script.getVar(myVar1);
        VarExpression value = script.getVar(myVar2);
        Globals.Tracker.SetBool(key.getValue(), value.getValueAsBool());
        
        Globals.Tracker.Save(false);
        return true;
    }
}
}
