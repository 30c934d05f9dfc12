/*
 * Holds one entity's behaviour-tree run state: the root tree, a stack of StackEntry frames for
 * nodes still running, and bool, float and string variables. think is called each tick; it resumes
 * the top running frame and hands each finished node's result to its parent frame, or starts the
 * root afresh when nothing was running. A node reads its own frame through getCurrentNode and
 * pushes a frame for a child before calling it.
 */
using System;
using System.Collections.Generic;

using ni.utils.debug;
using ni.utils.str;

namespace ni.ai.b3 {

	public class Blackboard {

		public delegate void SignalDelegate ( string signal );

		// This is an element in the "call stack"
		public class StackEntry {
			public List < Node > myNodes;
			/// <summary>
			/// Per-frame scratch values; a new entry starts at 0 and null, which Counter, Delay and
			/// IfThenElse read as not yet started.
			/// </summary>
			public int myInt;
			public float myFloat;
			public Node myNode;
			public Node node;
			}

		private Events.Entity myEntity;
		private IEnvironment myEnvironment;
		private Node myRootTask;
		private SignalDelegate mySignalDelegate;
		private HashSet < Str > myBoolVariables = new HashSet < Str > ();
		private Dictionary < Str, float > myFloatsVariables = new Dictionary < Str, float > ();
		private Dictionary < Str, string > myStringsVariables = new Dictionary < Str, string > ();
		private Stack < StackEntry > myCallStack = new Stack < StackEntry > ();
		private StackEntry myCurrentStackEntry;

		/// <summary>
		/// myWillReset makes the next _think empty the stack; setRootTask clears myRootTaskValid so
		/// that a run in progress stops handing results up.
		/// </summary>
		private bool myWillReset = false;
		private bool myRootTaskValid = true;

		public Blackboard ( Events.Entity entity, IEnvironment environment ) {
			myEntity = entity;
			myEnvironment = environment;
			}

		public void setSignalDelegate ( SignalDelegate signalDelegate ) {
			mySignalDelegate = signalDelegate;
			}

		public void fireSignal ( string signal ) {
			if ( mySignalDelegate != null ) {
				mySignalDelegate ( signal );
				}
			}

		public Node getRootTask () {
			return myRootTask;
			}

		public void setRootTask ( Node rootTask ) {
			Guard.NullArgument ( rootTask, "rootTask" );
			myWillReset = true;
			myRootTask = rootTask;
			myRootTaskValid = false;
			}

		public void pushStackEntry ( Node node ) {
			StackEntry stackEntry = new StackEntry ();
			stackEntry.node = node;
			myCallStack.Push ( stackEntry );
			myCurrentStackEntry = stackEntry;
			}

		/// <summary>
		/// Pops whatever frame is on top without checking node, so pops must mirror pushes; the
		/// current entry then falls back to the new top, or to null.
		/// </summary>
		public StackEntry popStackEntry ( Node node ) {
			StackEntry result = myCallStack.Pop ();

			if ( myCallStack.Count > 0 ) {
				myCurrentStackEntry = myCallStack.Peek ();
				}
			else {
				myCurrentStackEntry = null;
				}

			return result;
			}

		public StackEntry getCurrentNode () {
			return myCurrentStackEntry;
			}

		/// <summary>
		/// If a node swapped the root during this tick, the old tree's frames are dropped so the
		/// next tick starts the new root.
		/// </summary>
		public NodeResult think() {
			myRootTaskValid = true;
			Node localRootTask = myRootTask;
	   
			NodeResult result = _think();
			if (localRootTask != myRootTask) // If roottask changed, clear call stack
				myCallStack.Clear ();
		    
			return result; 
			}
	    
		public NodeResult _think () {
			if ( myWillReset ) {
				myCallStack.Clear ();
				myWillReset = false;
				}

			NodeResult result = NodeResult.Running;
			// If the loop drains the stack, the tick still reports Running and the root is only
			// restarted on the next tick.
			bool hadRunningWork = myCallStack.Count > 0;

			while ( myCallStack.Count > 0 && myRootTaskValid ) {
				myCurrentStackEntry = myCallStack.Peek ();
				// The first resumed node gets Running; each parent after it gets the result of the
				// child frame just popped.
				result = myCurrentStackEntry.node.doJob ( myEntity, this, result );
				if ( result == NodeResult.Running ) {
					return NodeResult.Running;
					}
				myCallStack.Pop ();
				if ( myCallStack.Count > 0 ) {
					myCurrentStackEntry = myCallStack.Peek ();
					}
				else {
					myCurrentStackEntry = null;
					}
				}

			if ( hadRunningWork ) {
				return NodeResult.Running;
				}

			pushStackEntry ( myRootTask );
			//got here means we need to start at the root
			NodeResult newResult = myRootTask.doJob ( myEntity, this, NodeResult.Running );
			// A finished root frame is popped so the next tick starts fresh; a running root stays
			// on the stack to be resumed.
			if ( newResult != NodeResult.Running && myRootTaskValid ) {
				popStackEntry ( myRootTask ); // pop it back off for next doJob when we are no longer doing work on root
				}

			return newResult;
			}

		public App.Caching.Entity getEntity () {
			return myEntity;
			}

		public IEnvironment getEnvironment () {
			return myEnvironment;
			}

		/// <summary>
		/// Clears every variable and schedules the stack to be emptied on the next _think; the root
		/// task is kept.
		/// </summary>
		public virtual void reset ()
			{
			myWillReset = true;
			myBoolVariables.Clear ();
			myFloatsVariables.Clear();
			myStringsVariables.Clear ();
			}

		//
		// BOOL VARIABLES
		//

		public void setBoolVar( Str name, bool value ){
			// Bools are stored as set membership, so false removes the name and a name never set
			// reads false.
			if ( value ){
				myBoolVariables.Add ( name );
				}
			else{
				myBoolVariables.Remove ( name );
				}
			}


		public bool getBoolVar( Str name )
			{
			return myBoolVariables.Contains ( name );
			}


		//
		// FLOAT VARIABLES
		//

		public void setFloatVar ( Str name, float value ) {
			myFloatsVariables[name] = value;
			}

		public float getFloatVar ( Str name ) {
			float result;

			// An unknown name leaves result at its default, so getFloatVar returns 0 and
			// getStringVar returns null.
			myFloatsVariables.TryGetValue ( name, out result );

			return result;
			}

		//
		// STRING VARIABLES
		//

		public void setStringVar ( Str name, string value ) {
			myStringsVariables[name] = value;
			}

		public string getStringVar ( Str name ) {
			string result;

			myStringsVariables.TryGetValue ( name, out result );

			return result;
			}

		}
	}
