// A plain stand-in for Unity's engine.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		private static readonly List<Coroutine> ourRunning = new List<Coroutine>();

		private readonly MonoBehaviour myOwner;
		private readonly IEnumerator myRoutine;
		private bool myWaitsForEndOfFrame;
		private int myResumeFrame;
		private bool myFinished;

		private Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			myOwner = owner;
			myRoutine = routine;
		}

		// Runs the routine up to its first yield, as StartCoroutine does.
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine(owner, routine);
			ourRunning.Add(coroutine);
			coroutine.Advance();
			return coroutine;
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine coroutine in ourRunning)
			{
				if (ReferenceEquals(coroutine.myOwner, owner))
				{
					coroutine.myFinished = true;
				}
			}
		}

		// yield return null (or any other value) resumes in the next frame; WaitForEndOfFrame at the end of this one.
		internal static void ResumeAll(bool endOfFrame)
		{
			foreach (Coroutine coroutine in ourRunning.ToArray())
			{
				if (!coroutine.myFinished && coroutine.myWaitsForEndOfFrame == endOfFrame && coroutine.myResumeFrame <= Time.frameCount)
				{
					coroutine.Advance();
				}
			}
			ourRunning.RemoveAll(coroutine => coroutine.myFinished);
		}

		private void Advance()
		{
			if (!myRoutine.MoveNext())
			{
				myFinished = true;
				return;
			}
			myWaitsForEndOfFrame = myRoutine.Current is WaitForEndOfFrame;
			bool endOfThisFrame = myWaitsForEndOfFrame && EngineLoop.InFrame && !EngineLoop.InEndOfFrame;
			myResumeFrame = endOfThisFrame ? Time.frameCount : Time.frameCount + 1;
		}
	}
}
