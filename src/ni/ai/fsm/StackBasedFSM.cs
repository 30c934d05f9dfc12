/*
 * State machine whose states are parameterless delegates kept on a stack. update calls only the
 * top state, so pushing suspends the current state and popping resumes the one beneath it.
 */
using System.Collections.Generic;

namespace ni.ai.fsm
{
    public class StackBasedFSM
    {
        public delegate void StateFunction();

        private Stack<StateFunction> stack;

        public StackBasedFSM()
        {
            stack = new Stack<StateFunction>();
        }

        public void update()
        {
            StateFunction currentState = getCurrentState();
            if (currentState != null)
            {
                currentState();
            }
        }

        /// <summary>
        /// Stack.Pop throws on an empty stack, so popState and replaceState need at least one
        /// pushed state.
        /// </summary>
        public StateFunction popState()
        {
            return stack.Pop();
        }

        public void pushState(StateFunction state)
        {
            // Pushing the state already on top is ignored, so it is never stacked twice in a row.
            if (getCurrentState() != state)
            {
                stack.Push(state);
            }
        }

        public StateFunction getCurrentState()
        {
            return ((stack.Count > 0) ? stack.Peek() : null);
        }

        public void replaceState(StateFunction state)
        {
            popState();
            pushState(state);
        }
    }
}
