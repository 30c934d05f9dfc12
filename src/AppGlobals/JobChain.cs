/*
 * Runs chains of callback-driven steps. A JobChain first invokes its owner, then runs its unsafe
 * action steps one at a time, while its safe steps act as error handlers. ChainRunner drives one
 * run: it feeds each step's result into the next step and pushes any JobChain a step returns as a
 * nested chain, whose context has the outer chain's context as parent. Every callback re-enters
 * Continue, so progress is recursive, and when the recursion grows too deep or slow the next step
 * is posted to PrimaryTicker. When the outermost chain finishes, onError or onSuccess receives the
 * last error or result together with the root context.
 */
using System.Collections.Generic;
using EditorFactories;

namespace AppGlobals
{
	public class JobContext
	{
		private JobContext parent;
		Dictionary<string, object> values = new Dictionary<string, object>();

		public object GetValue(string key)
		{
			// The Dictionary indexer throws KeyNotFoundException for a missing key; the parent
			// context is not searched.
			return this.values[key];
		}

		public void SetValue(string key, object value)
		{
			this.values[key] = value;
		}

		public object GetParent()
		{
			return this.parent;
		}

		public void SetParent(JobContext parent)
		{
			this.parent = parent;
		}
		
		public JobContext()
		{
		}
	}

	class ChainStep
	{
		ObjectHandler handler;
		bool isSafe;

		public ChainStep(ObjectHandler handler, bool isSafe)
		{
			this.handler = handler;
			this.isSafe = isSafe;
		}
		
		public bool IsSafe()
		{
			return this.isSafe;
		}

		/// <summary>
		/// Safe steps turn any exception into false, so a failing error handler counts as not
		/// handled. Unsafe steps let exceptions reach the caller.
		/// </summary>
		public object Execute(object input, JobContext context)
		{
			if (this.isSafe)
			{
				try
				{
					return this.handler(input, context);
				}
				catch (System.Exception)
				{
					return false;
				}
			}
			return this.handler(input, context);
		}
	}

	public class JobChain
	{
		string name;
		internal PairHandler owner;
		internal JobContext context = new JobContext();
		int currentIndex;
		List<ChainStep> steps = new List<ChainStep>();
		private SplitTimer slowStepTimer = new SplitTimer("SlowStep");

		public JobChain(PairHandler owner, string name)
		{
			this.name = name;
			this.owner = owner;
		}

		public JobContext GetContext()
		{
			return this.context;
		}

		public void Process(object input, object error, OptionalCallback onHandled, OptionalCallback onError, OptionalCallback onResult, OptionalCallback onFinished)
		{
			// With an error pending, only safe steps run. Each gets the error and must return a
			// bool, and the first that returns true consumes the error.
			if (error != null) //!= null then EXPECTING BOOL
			{
				int count = this.steps.Count;
				while (this.currentIndex < count)
				{
					ChainStep step = this.steps[this.currentIndex];
					if (step.IsSafe())
					{
						// A result that is not a bool throws InvalidCastException here.
						bool handled = (bool)step.Execute(error, this.context);
						if (handled)
						{
							this.currentIndex += 1;
							onHandled(null);
							return;
						}

					}
					this.currentIndex += 1;
				}
			}
			else
			{  //actions are not bool
				// Without an error, safe steps are skipped and exactly one unsafe step runs per
				// call. currentIndex moves past that step first, so a later error is offered only
				// to handlers after the failing step.
				int count = this.steps.Count;
				while (this.currentIndex < count)
				{
					ChainStep step = this.steps[this.currentIndex];
					if (!step.IsSafe())
					{
						this.currentIndex += 1;
						this.slowStepTimer.Start();

						object result = null;
						bool failed = false;
						try
						{
							result = step.Execute(input, this.context);
						}
						catch (System.Exception exception)
						{
							failed = true;
							onError(exception);
						}
						if (!failed)
						{
							onResult(result);
						}

						// Steps slower than 0.1 on the timer are recorded under the chain name.
						if (this.slowStepTimer.Stop() > 0.1)
						{
							this.slowStepTimer.Lap(this.name);
						}
						return;
					}
					this.currentIndex += 1;
				}
			}
			// Reached when no step is left to run; an unhandled error is still set in the runner
			// at this point.
			onFinished(null);
		}

		public JobChain AddStep(ObjectHandler handler)
		{
			this.steps.Add(new ChainStep(handler, true));
			return this;
		}

		public JobChain AddUnsafeStep(ObjectHandler handler)
		{
			this.steps.Add(new ChainStep(handler, false));
			return this;
		}

		public void Run(ObjectHandler onSuccess, ObjectHandler onError, float maxIterationTime = float.PositiveInfinity)
		{
			new ChainRunner(onSuccess, onError, maxIterationTime).Begin(this);
		}
		
	}

	class ChainRunner
	{
		/// <summary>
		/// PopChain sets currentChain to the chain it removes, so each chain passes through
		/// OnChainFinished twice. The final callbacks fire only when the stack is already empty.
		/// </summary>
		Stack<JobChain> chainStack = new Stack<JobChain>();
		object error;
		object result;
		JobChain currentChain;
		bool needsStart = true;
		JobContext rootContext;
		ObjectHandler onSuccess;
		ObjectHandler onError;
		int depth;
		private SplitTimer timeWatcher = new SplitTimer("JobTimeWatcher");
		float maxIterationTime = float.PositiveInfinity;

		public ChainRunner(ObjectHandler onSuccess, ObjectHandler onError, float maxIterationTime = float.PositiveInfinity)
		{
			this.onSuccess = onSuccess;
			this.onError = onError;
			this.maxIterationTime = maxIterationTime;
		}

		void SetError(object error)
		{
			this.error = error;
		}

		void ClearError()
		{
			this.error = null;
		}

		void OnOwnerSuccess(object result)
		{
			this.result = result;
			this.Continue();
		}

		void OnOwnerError(object error)
		{
			this.SetError(error);
			this.Continue();
		}

		object HandleOwnerSuccess(object value, JobContext context)
		{
			this.OnOwnerSuccess(value);
			return null;
		}

		object HandleOwnerError(object value, JobContext context)
		{
			this.OnOwnerError(value);
			return null;
		}

		void StartChain()
		{
			bool settled = false;
			try
			{
				this.needsStart = false;
				// settled records whether either callback fired. An exception thrown after that is
				// rethrown rather than reported as a second outcome.
				this.currentChain.owner.Invoke((value, context) => { settled = true; return this.HandleOwnerSuccess(value, context); }, (value, context) => { settled = true; return this.HandleOwnerError(value, context); });
			}
			catch (System.Exception exception)
			{
				if (settled)
				{
					throw;
				}
				this.OnOwnerError(exception);
			}
		}

		void OnErrorHandled(object value = null)
		{
			this.ClearError();
			this.Continue();
		}

		void OnStepError(object error)
		{
			this.SetError(error);
			this.Continue();
		}

		void OnStepResult(object result)
		{
			// Only an exact JobChain, not a subclass, becomes a nested chain. A null result keeps
			// the previous result as the next step's input.
			if (result != null && result.GetType() == typeof(JobChain))
			{
				this.PushChain((JobChain)result);
			}
			else
			{
				if (result != null)
				{
					this.result = result;
				}
			}
			this.Continue();
		}

		void OnChainFinished(object value)
		{
			this.PopChain();

			if (this.currentChain != null)
			{
				this.Continue();
			}
			else
			{
				// An error takes precedence: onSuccess runs only when no error remains.
				if (this.error != null && this.onError != null)
				{
					this.onError(this.error, this.rootContext);
				}
				else
				{
					if (this.error == null && this.onSuccess != null)
					{
						this.onSuccess(this.result, this.rootContext);
					}
				}
			}
		}

		void Iterate()
		{
			this.currentChain.Process(this.result, this.error, new OptionalCallback(this.OnErrorHandled), new OptionalCallback(this.OnStepError), new OptionalCallback(this.OnStepResult), new OptionalCallback(this.OnChainFinished));
		}

		void PushChain(JobChain chain)
		{
			if (this.currentChain == null)
			{
				// For the root chain this sets the context as its own parent, because Begin
				// assigned rootContext from the same chain.
				chain.GetContext().SetParent(this.rootContext);
			}
			else
			{
				chain.GetContext().SetParent(this.currentChain.GetContext());
			}

			this.chainStack.Push(chain);
			this.currentChain = chain;
			// A newly pushed chain must invoke its owner before its steps run.
			this.needsStart = true;
		}

		void PopChain()
		{
			if (this.chainStack.Count > 0)
			{
				this.currentChain = this.chainStack.Pop();
			}
			else
			{
				this.currentChain = null;
			}
		}

		void Step()
		{
			if (this.needsStart)
			{
				this.StartChain();//has to execute stuff
			}
			else
			{
				this.Iterate();//just iterate
			}
		}

		void Continue()
		{
			if (this.depth == 0)
			{
				this.timeWatcher.Start();
			}
			this.depth++;
			float num = this.timeWatcher.Stop();
			// Past 100 nested calls or maxIterationTime, the step is deferred to PrimaryTicker
			// with 0 delay, which unwinds the stack. The timer starts only at the outermost call.
			if (num > this.maxIterationTime || this.depth > 100)
			{
				Globals.PrimaryTicker.CreateJob(0, new VoidAction(this.Step), "JobChainIteration", false, 0);
			}
			else
			{
				this.Step();
			}
			this.depth--;
		}

		public void Begin(JobChain chain)
		{
			this.rootContext = chain.context;
			this.PushChain(chain);
			this.Continue();
		}
	}
}
