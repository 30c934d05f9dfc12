/*
 * Keeps one global list of tweens and advances them in a time-limited pass, with a hash set
 * mirroring the list so a tween is never added twice. UpdateTweens walks the list from the end and
 * may stop partway, resuming from the saved index on a later call.
 */
using System;
using System.Collections.Generic;
using Events;
using ni.game.based;
using UnityEngine;

namespace EditorFactories
{
	public static class TweenManager
	{
		private static readonly List<IDisposableHandle> tweens = new List<IDisposableHandle>();
		
		private static readonly HashSet<IDisposableHandle> tweenSet = new HashSet<IDisposableHandle>();
		
		private static readonly SplitTimer watcher = new SplitTimer("TweenEngineWatcher");
		
		private static int updateIndex = 0;
		
		public static IDisposableHandle AddTween(IDisposableHandle tween)
		{
			if (!tweenSet.Contains(tween))
			{
				tweens.Add(tween);
				tweenSet.Add(tween);
			}
			return tween;
		}
		
		public static void RemoveTween(IDisposableHandle tween)
		{
			tweens.Remove(tween);
			tweenSet.Remove(tween);
		}
		
		public static int GetTweenCount()
		{
			return tweens.Count;
		}
		
		public static void destroyGameplayTweens()
		{
			// Walks backwards so RemoveAt does not shift entries still to be visited; running
			// tweens are dropped from both collections with no destroy call.
			for (int i = tweens.Count - 1; i >= 0; i--)
			{
				IDisposableHandle tween = tweens[i];
				if (tween.IsRunning())
				{
					tweens.RemoveAt(i);
					tweenSet.Remove(tween);
				}
			}
		}
		
		public static void UpdateTweens()
		{
			watcher.Start();
			if (updateIndex <= 0 || updateIndex >= tweens.Count)
			{
				updateIndex = tweens.Count - 1;
			}
			while (updateIndex >= 0)
			{
				IDisposableHandle tween = tweens[updateIndex];
				if (tween == null || tween.IsCompleted())
				{
					tweens.RemoveAt(updateIndex);
					tweenSet.Remove(tween);
				}
				else
				{
					tween.Play(false);
				}
				float num = watcher.Stop();
				// Once the watcher's reading reaches 0.01 the pass stops and keeps updateIndex for
				// the next call; an index of 0 or past the end makes that call start again from
				// the last tween.
				if (num >= 0.01f)
				{
					return;
				}
				updateIndex--;
			}
			updateIndex = -1;
		}
	}
}
