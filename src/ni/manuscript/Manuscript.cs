/*
 * A manuscript is an ordered list of expressions with a command cursor, stepped once per execute
 * call. A static registry maps command strings to prototype expressions. unSerialize builds each
 * step through createExpression, which calls create() on the matching prototype, and unknown
 * commands become NOPExpression. The cursor advances only when the current expression's execute
 * returns true, so a step can last several calls. gotoLabel and endOfScript move the cursor
 * directly, and isMarkedToRemove reports when the cursor has passed the last expression. Variable
 * lookups search this script, then the parent chain, then fall back to a new VarExpression holding
 * the name itself.
 */
using ni.manuscript.expressions;
using ni.serialization;
using System;
using System.Collections.Generic;
using UnityEngine;
using App.Collections;

namespace ni.manuscript {
	public class Manuscript : ISerializable {
		/// <summary>
		/// Signature of the listeners called after each expression whose execute returned true.
		/// </summary>
		public delegate void AfterCommandExecuteDelegate(Manuscript manuscript, IManuscriptExpression manuscriptExpression);

		/// <summary>
		/// Registers one prototype per command. Because addFactoryClass uses Dictionary.Add, two
		/// prototypes with the same command would throw inside this static constructor and surface
		/// as a TypeInitializationException.
		/// </summary>
		static Manuscript() {
			myClasses = new Dictionary<string, IManuscriptExpression>();
			myClasses.Clear();
			addFactoryClass(new VarExpression());
			addFactoryClass(new ConcatExpression());
			addFactoryClass(new TraceExpression());
			addFactoryClass(new GotoExpression());
			addFactoryClass(new ni.manuscript.expressions.functions.PlaySoundExpression());
			addFactoryClass(new ni.manuscript.expressions.functions.RemoveSoundExpression());
			addFactoryClass(new ni.manuscript.expressions.functions.PlayMusicExpression());
			addFactoryClass(new ni.manuscript.expressions.functions.AddBackgroundMusicExpression());
			addFactoryClass(new ScriptExpression());
			addFactoryClass(new IfExpression());
			addFactoryClass(new ParallelExecution());
			addFactoryClass(new AllCompletedExecution());
			addFactoryClass(new AllCompletedExpression());
			addFactoryClass(new AdditionExpression());
			addFactoryClass(new CompareExpression());
			addFactoryClass(new NotEqualsCompareExpression());
			addFactoryClass(new DelayExpression());
			addFactoryClass(new ni.manuscript.expressions.functions.ReadUserProfile());
			addFactoryClass(new ni.manuscript.expressions.functions.WriteUserProfileBool());
			addFactoryClass(new ni.manuscript.expressions.functions.OpenWindow());
			addFactoryClass(new ni.manuscript.expressions.functions.WaitForAction());
			addFactoryClass(new ni.manuscript.expressions.functions.WaitForClick());
			addFactoryClass(new ni.manuscript.expressions.functions.WaitForCalcVar());
			addFactoryClass(new ni.manuscript.expressions.functions.WaitAndSetForCalcVar());
			addFactoryClass(new ni.manuscript.expressions.functions.PauseGameplayExpression());
			addFactoryClass(new ni.manuscript.expressions.functions.GetCalcVar());
			addFactoryClass(new ni.manuscript.expressions.functions.SetCalcVar());
			addFactoryClass(new ni.manuscript.expressions.functions.AddCalcVar());
			addFactoryClass(new ni.manuscript.expressions.functions.GetFirstNotPassedLevel());
			addFactoryClass(new ni.manuscript.expressions.functions.DestroyExpression());
			addFactoryClass(new ni.manuscript.expressions.functions.FindByNameExpression());
			addFactoryClass(new ni.manuscript.expressions.functions.SetTextObject());
			addFactoryClass(new ni.manuscript.expressions.functions.SetTextFunction());
			addFactoryClass(new ni.manuscript.expressions.functions.ShadingInScreen());
			addFactoryClass(new ni.manuscript.expressions.functions.ShadingOutScreen());
			addFactoryClass(new ni.manuscript.expressions.functions.CreateMeshAnimatorExpression());
			addFactoryClass(new ni.manuscript.expressions.functions.FindByNameComponentExpression());
			addFactoryClass(new ni.manuscript.expressions.functions.FindByLabelComponentExpression());
			addFactoryClass(new ni.manuscript.expressions.functions.ChangeSequenceExpression());
			addFactoryClass(new ni.manuscript.expressions.functions.DestroyExpressionMA());
			addFactoryClass(new ni.manuscript.expressions.functions.DarkenAllObjects());
			addFactoryClass(new ni.manuscript.expressions.functions.RemoveDarkenAllObjects());
			addFactoryClass(new ni.manuscript.expressions.functions.CheckPathToEntity());
			addFactoryClass(new ni.manuscript.expressions.functions.CheckPathFromBaseToEntity());
			addFactoryClass(new ni.manuscript.expressions.functions.CheckObjectDeleted());
			addFactoryClass(new ni.manuscript.expressions.functions.CheckSequence());
			addFactoryClass(new ni.manuscript.expressions.functions.OpenTransparentFogScreen());
			addFactoryClass(new ni.manuscript.expressions.functions.CloseFogScreen());
			addFactoryClass(new ni.manuscript.expressions.functions.AddTutorialObject());
			addFactoryClass(new ni.manuscript.expressions.functions.RemoveTutorialObject());
			addFactoryClass(new ni.manuscript.expressions.functions.RemoveAllTutorialObjects());
			addFactoryClass(new ni.manuscript.expressions.functions.AddTutorialArrow());
			addFactoryClass(new ni.manuscript.expressions.functions.RemoveTutorialArrow());
			addFactoryClass(new ni.manuscript.expressions.functions.OpenDialogBox());
			addFactoryClass(new ni.manuscript.expressions.functions.OpenTutorialBox());
			addFactoryClass(new ni.manuscript.expressions.functions.CloseTutorialBox());
			addFactoryClass(new ni.manuscript.expressions.functions.SetObjectActive());
			addFactoryClass(new ni.manuscript.expressions.functions.StartDialog());
		}

		public Manuscript(string name) {
			myName = name;
		}

		/// <summary>
		/// Keyed by the prototype's getCommand() value. A duplicate command throws
		/// ArgumentException.
		/// </summary>
		public static void addFactoryClass(IManuscriptExpression expressionClass) {
			myClasses.Add(expressionClass.getCommand(), expressionClass);
		}

		/// <summary>
		/// Listeners accumulate in a multicast delegate. removeCompletedListener drops all of them
		/// at once.
		/// </summary>
		public void addCompletedListener(VoidCallback completed) {
			myCompletedDelegate += completed;
		}

		public void removeCompletedListener() {
			myCompletedDelegate = null;
		}

		public void setParentScript(Manuscript parent) {
			myParentScript = parent;
		}

		public string getName() {
			return myName;
		}

		public bool isAutorun() {
			return myAutorun;
		}

		public void setAutorun(bool autorun) {
			myAutorun = autorun;
		}

		public string getType() {
			return myType;
		}

		public void setType(string type) {
			myType = type;
		}

		public void reset() {
			myCurrentCommand = 0;
		}

		public void setCurrentCommand(int index) {
			myCurrentCommand = index;
		}

		public int getCurrentCommand() {
			return myCurrentCommand;
		}

		/// <summary>
		/// Moving the cursor to Count makes isMarkedToRemove return true and makes execute do
		/// nothing.
		/// </summary>
		public void endOfScript() {
			myCurrentCommand = myExpressions.Count;
		}

		/// <summary>
		/// The first variable registered under a name wins. Later ones with the same name are
		/// ignored.
		/// </summary>
		public void addVar(VarExpression varExpression) {
			if (!myVars.ContainsKey(varExpression.getName())) {
				myVars.Add(varExpression.getName(), varExpression);
			}
		}

		/// <summary>
		/// If neither this script nor any ancestor defines the name, the name is treated as a
		/// literal. For example, getVar("42") returns a fresh VarExpression whose value is "42". It
		/// is not added to myVars, so each call creates a new object.
		/// </summary>
		public VarExpression getVar(string varName) {
			VarExpression varExpression;
			myVars.TryGetValue(varName, out varExpression);

			if (varExpression == null) {
				if (myParentScript != null) {
					varExpression = myParentScript.getVar(varName);
					if (varExpression != null) {
						return varExpression;
					}
				}

				VarExpression v = new VarExpression();
				v.setValue(varName);
				return v;
			}

			return varExpression;
		}

		/// <summary>
		/// Copies the name, autorun flag and type, and clones each expression. The cursor,
		/// variables, parent and listeners are not copied, so the clone starts at command 0 with
		/// none of them.
		/// </summary>
		public Manuscript clone() {
			Manuscript m = new Manuscript(myName);
			m.myAutorun = myAutorun;
			m.myType = myType;
			for (int i = 0; i < myExpressions.Count; ++i) {
				m.myExpressions.Add(myExpressions[i].clone());
			}

			return m;
		}

		/// <summary>
		/// "state" is written only for autorun scripts and "type" only when it is non-empty;
		/// unSerialize reads both with empty defaults.
		/// </summary>
		public void serialize(JsonSerializer serializer) {
			serializer.add("name", myName);
			if (myAutorun) serializer.add("state", "autorun");
			if (!string.IsNullOrEmpty(myType)) serializer.add("type", myType);

			JsonSerializer.Array arrayScript = serializer.addArray("script");
			foreach (IManuscriptExpression manuscriptExpression in myExpressions) {
				manuscriptExpression.serialize(arrayScript.addItem());
			}
		}

		/// <summary>
		/// Expressions are appended to the existing list without clearing it. Each item is built
		/// from its "cmd" and then fills itself from the same JSON object.
		/// </summary>
		public void unSerialize(JsonSerializer serializer) {
			myName = serializer.getString("name", string.Empty);
			myAutorun = serializer.getString("state", string.Empty) == "autorun";
			myType = serializer.getString("type", string.Empty);
			JsonSerializer.Array arrayScript = serializer.getArray("script");
			for (int i = 0; i < arrayScript.size(); ++i) {
				JsonSerializer jsonSerializer = arrayScript.getItem(i);
				IManuscriptExpression manuscriptExpression = createExpression(jsonSerializer);
				manuscriptExpression.unSerialize(jsonSerializer);
				myExpressions.Add(manuscriptExpression);
			}
		}

		public void completed() {
			if (myCompletedDelegate != null) {
				myCompletedDelegate();
			}
		}

		/// <summary>
		/// Listeners run only after a step completes, not on steps that return false and are
		/// retried.
		/// </summary>
		public void addAfterCommandExecuteDelegate(AfterCommandExecuteDelegate afterCommandExecuteDelegate) {
			if (myAfterCommandExecuteDelegate == null) {
				myAfterCommandExecuteDelegate = afterCommandExecuteDelegate;
			} else {
				myAfterCommandExecuteDelegate += afterCommandExecuteDelegate;
			}
		}

		/// <summary>
		/// An expression returning false stays current and runs again on the next call. The index
		/// is captured first so the listener receives the finished expression. The increment
		/// applies to wherever the cursor points after execute, so if a completed step jumped with
		/// gotoLabel, execution continues one past the target.
		/// </summary>
		public void execute(float deltaTime) {
			if (myCurrentCommand < myExpressions.Count) {
				int currentIndex = myCurrentCommand;
				if (myExpressions[currentIndex].execute(this, deltaTime)) {
					if (myAfterCommandExecuteDelegate != null) {
						myAfterCommandExecuteDelegate(this, myExpressions[currentIndex]);
					}
					myCurrentCommand++;
				}
			}
		}

		/// <summary>
		/// Returns the index of the first "script" command whose ScriptExpression is named
		/// "library_end_tutorial", or -1 if there is none.
		/// </summary>
		public int getLibraryEndTutorialCommandFirstIndex() {
			for (int i = 0; i < myExpressions.Count; ++i) {
				if (myExpressions[i].getCommand() == "script") {
					ScriptExpression e = myExpressions[i] as ScriptExpression;
					if (e != null && e.getName() == "library_end_tutorial") {
						return i;
					}
				}
			}

			return -1;
		}

		/// <summary>
		/// True once the cursor reaches or passes the end, including for a script with no
		/// expressions.
		/// </summary>
		public bool isMarkedToRemove() {
			return myCurrentCommand >= myExpressions.Count;
		}

		/// <summary>
		/// The "cmd" field selects a prototype, and create() makes the new instance. A missing or
		/// unregistered command yields a NOPExpression instead of an error.
		/// </summary>
		public static IManuscriptExpression createExpression(JsonSerializer serializer) {
			string cmd = serializer.getString("cmd", string.Empty);

			IManuscriptExpression manuscriptExpression;
			myClasses.TryGetValue(cmd, out manuscriptExpression);
			if (manuscriptExpression == null) {
				return new NOPExpression();
			}

			return manuscriptExpression.create();
		}

		/// <summary>
		/// Returns true only for the "endOfScript" label. Any other label moves the cursor to the
		/// first expression with that label and returns false. If no expression matches, the cursor
		/// is unchanged.
		/// </summary>
		public bool gotoLabel(string label) {
			if (label == "endOfScript") {
				endOfScript();
				return true;
			}

			_gotoLabel(label);
			return false;
		}

		private void _gotoLabel(string label) {
			for (int i = 0; i < myExpressions.Count; ++i) {
				IManuscriptExpression manuscriptExpression = myExpressions[i];
				if (label == manuscriptExpression.getLabel()) {
					myCurrentCommand = i;
					break;
				}
			}
		}

		/// <summary>
		/// Shared by every manuscript and filled once by the static constructor.
		/// </summary>
		private static Dictionary<string, IManuscriptExpression> myClasses;

		private string myName;
		private string myType;
		private bool myAutorun;
		private int myCurrentCommand;
		/// <summary>
		/// Used only as the fallback for variable lookups.
		/// </summary>
		private Manuscript myParentScript;
		private Dictionary<string, VarExpression> myVars = new Dictionary<string, VarExpression>();
		private List<IManuscriptExpression> myExpressions = new List<IManuscriptExpression>();

		private VoidCallback myCompletedDelegate;
		private AfterCommandExecuteDelegate myAfterCommandExecuteDelegate;
	}
}
