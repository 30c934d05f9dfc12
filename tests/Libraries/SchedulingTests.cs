/*
 * Tests the game's timed work: delayed and repeating jobs on the primary ticker, a separate job
 * scheduler with named jobs, job chains with a nested chain and an error handler, jobs on the
 * primary handler's own thread, and a float tween run by the tween manager. Each test boots the
 * game first and advances it with Game.Frames or Game.FramesUntil.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using AppGlobals;
using EditorFactories;
using FloatTween = Events.FloatTween;
using Xunit;

[Collection("Game")]
public class SchedulingTests
{
	[Fact]
	public void TickerJobsRunAfterTheirDelaysRepeatUntilCancelledAndANamedJobReplacesItsNamesake()
	{
		Game.Boot();
		Game.Frames(1);
		List<string> ran = new List<string>();
		int repeats = 0;
		// The ticker gets delays of 100, 50, a repeating 40 and a cancelled 30, and the scheduler
		// gets 20. The expected order is named, early, late, and by the time late runs the
		// repeating job has had its 40 and 80 turns.
		Globals.PrimaryTicker.CreateJob(100, () => ran.Add("late"), "lib.late");
		Globals.PrimaryTicker.CreateJob(50, () => ran.Add("early"), "lib.early");
		Job repeating = Globals.PrimaryTicker.CreateJob(40, () => repeats++, "lib.repeat", true);
		Globals.PrimaryTicker.CancelJob(Globals.PrimaryTicker.CreateJob(30, () => ran.Add("cancelled"), "lib.cancelled"));
		JobScheduler scheduler = new JobScheduler(false);
		// The second job scheduled under the same name takes this one's place, so only "named" is
		// expected.
		scheduler.Schedule(20, () => ran.Add("replaced"), "lib.named");
		scheduler.Schedule(20, () => ran.Add("named"), "lib.named");

		Game.Frames(1);
		// The test expects no job to have run within one frame.
		Assert.Empty(ran);
		Game.FramesUntil(() => ran.Count == 3, 30);
		Assert.Equal(new[] { "named", "early", "late" }, ran);
		Assert.True(repeats >= 2);
		Globals.PrimaryTicker.CancelJob(repeating);
		// The count is read after cancelling, and ten more frames must not add to it.
		int stopped = repeats;
		Game.Frames(10);
		Assert.Equal(stopped, repeats);
	}

	[Fact]
	public void AChainRunsItsStepsThroughANestedChainAndAHandledError()
	{
		Game.Boot();
		// Trace: outer starts with 4, and times 10 gives 40. The nested chain starts with 2 and
		// adds 1, giving 3. The next step throws, the error step accepts
		// InvalidOperationException, and the last step adds 100, so the expected 103 means the
		// value 3 reaches it past the handled error.
		JobChain inner = new JobChain((ok, fail) => ok(2, null), "inner").AddUnsafeStep((x, context) => (int)x + 1);
		JobChain chain = new JobChain((ok, fail) => ok(4, null), "outer")
			.AddUnsafeStep((x, context) => (int)x * 10)
			.AddUnsafeStep((x, context) => inner)
			.AddUnsafeStep((x, context) => { throw new InvalidOperationException("step failed"); })
			.AddStep((error, context) => error is InvalidOperationException)
			.AddUnsafeStep((x, context) => (int)x + 100);
		object result = null;
		object failure = null;

		chain.Run((value, context) => result = value, (error, context) => failure = error);
		Assert.Null(failure);
		Assert.Equal(103, result);

		// A chain whose start calls fail goes to the failure callback with the error object it was
		// given.
		new JobChain((ok, fail) => fail("no owner", null), "failing").Run((value, context) => result = "not this", (error, context) => failure = error);
		Assert.Equal("no owner", failure);
	}

	[Fact]
	public void TheHandlerThreadRunsItsJobsWhenDueAndNotCancelledOnes()
	{
		Game.Boot();
		ManualResetEventSlim done = new ManualResetEventSlim();
		int thread = 0;
		bool cancelledRan = false;
		// The job returned here is added again before the due one, and the test expects it not to
		// have run once the later job signals.
		Job cancelled = Globals.PrimaryHandler.AddJob(50, () => cancelledRan = true, "lib.handler.cancelled");
		Globals.PrimaryHandler.AddJob(cancelled);
		Globals.PrimaryHandler.AddJob(100, () => { thread = Environment.CurrentManagedThreadId; done.Set(); }, "lib.handler");

		// Waits at most 5000 ms for the job; a different thread id shows that it ran off the test
		// thread.
		Assert.True(done.Wait(5000));
		Assert.NotEqual(Environment.CurrentManagedThreadId, thread);
		Assert.False(cancelledRan);
	}

	[Fact]
	public void ATweenRunsFromItsStartToItsEndValue()
	{
		Game.Boot();
		List<float> values = new List<float>();
		bool completed = false;
		// Tweens from 0 to 10 over 0.25 with linear easing, adding each value to the list.
		FloatTween tween = new FloatTween(0.25f, 0f, 10f, EasingFunctions.Linear, value => values.Add((float)value), false);
		tween.SetCompletedCallback(() => completed = true);

		TweenManager.AddTween(tween);
		// The tween gets at most 60 frames. The last value must then be exactly 10, with at least
		// ten updates and no step down.
		Game.FramesUntil(() => completed, 60);
		Assert.Equal(10f, values[values.Count - 1]);
		Assert.True(values.Count >= 10);
		for (int i = 1; i < values.Count; i++)
		{
			Assert.True(values[i] >= values[i - 1]);
		}
	}
}
