/*
 * Pools of progress bar controls keyed by a pool name, which also names the window file loaded
 * under Data/Windows/. getFromPool hands out a live pooled bar, or loads a new one, and pushToPool
 * returns a bar to the pool its name came from. growPool preloads inactive bars, and alpha is
 * mirrored locally so it can be read back.
 */
using System.Collections.Generic;
using AppGlobals;
using ni.game.based.ui;

namespace ni.ui
{
	public class ProgressBarControl : NIProgressbarMesh
	{
		/// <summary>
		/// Static, so every pool is shared across all instances.
		/// </summary>
		private static readonly Dictionary<string, Stack<ProgressBarControl>> ourPools = new Dictionary<string, Stack<ProgressBarControl>>();

		public float zIndex;
		private string myPoolName;
		private float myAlpha = 1f;

		public ProgressBarControl()
		{
		}

		public static ProgressBarControl getFromPool(string poolName)
		{
			Stack<ProgressBarControl> pool = getPool(poolName);
			// Null or dead entries are popped and dropped until a live one turns up.
			while (pool.Count > 0)
			{
				ProgressBarControl pooled = pool.Pop();
				if (pooled != null && pooled.isAlive())
				{
					return pooled;
				}
			}
			// getFromPool never calls setActive, so a bar preloaded by growPool comes back
			// inactive.
			return create(poolName);
		}

		public static void pushToPool(ProgressBarControl progressBar)
		{
			// The bar must have come from create, which sets myPoolName; a null name would make
			// the dictionary lookup throw.
			Stack<ProgressBarControl> pool = getPool(progressBar.myPoolName);
			// A bar pushed twice is stored only once; Contains scans the whole stack.
			if (!pool.Contains(progressBar))
			{
				pool.Push(progressBar);
			}
		}

		public static void growPool(int count, string poolName)
		{
			Stack<ProgressBarControl> pool = getPool(poolName);
			for (int i = 0; i < count; i++)
			{
				ProgressBarControl progressBar = create(poolName);
				progressBar.setActive(false);
				pool.Push(progressBar);
			}
		}

		private static Stack<ProgressBarControl> getPool(string poolName)
		{
			Stack<ProgressBarControl> pool;
			if (!ourPools.TryGetValue(poolName, out pool))
			{
				pool = new Stack<ProgressBarControl>();
				ourPools.Add(poolName, pool);
			}
			return pool;
		}

		private static ProgressBarControl create(string poolName)
		{
			ProgressBarControl progressBar = Globals.Windows.loadWindowControl<ProgressBarControl>("Data/Windows/" + poolName);
			progressBar.myPoolName = poolName;
			progressBar.name = poolName;
			return progressBar;
		}

		public float getAlpha()
		{
			return myAlpha;
		}

		public override void setAlpha(float value)
		{
			// Kept locally so getAlpha can return it.
			myAlpha = value;
			base.setAlpha(value);
		}
	}
}
