/*
 * Checks ObjectPool and two red-black trees. The pool test prewarms two objects and acquires
 * three, so the pool makes one, then releases and reuses them. The tree tests add and remove
 * entries and walk them in order from MinEntry through Successor.
 */
using System.Collections;
using System.Collections.Generic;
using App.Collections;
using ni.game.based;
using Xunit;

[Collection("Game")]
public class CollectionsTests
{
	[Fact]
	public void ThePoolHandsOutItsIdleObjectsAndTakesThemBack()
	{
		Game.Boot();
		BaseObject parent = BaseObject.createObject<BaseObject>(null, true);
		ObjectPool<BaseObject> pool = new ObjectPool<BaseObject>();
		pool.SetParent(parent);
		// Two idle objects; the third Acquire below finds none idle and makes a new one, giving 3
		// active.
		pool.Prewarm(2);

		BaseObject first = pool.Acquire();
		pool.Acquire();
		BaseObject made = pool.Acquire();
		Assert.Equal(0, pool.CountIdle());
		Assert.Equal(3, pool.GetActive().Count);

		pool.Release(made);
		Assert.Equal(1, pool.CountIdle());
		Assert.False(made.gameObject.activeSelf);
		Assert.Same(parent.transform, made.transform.parent);
		// The object just released is the one handed out next.
		Assert.Same(made, pool.Acquire());
		pool.ReleaseAll();
		Assert.Equal(3, pool.CountIdle());
		Assert.Empty(pool.GetActive());
		pool.destroyAll();
		Assert.Equal(0, pool.CountIdle());
	}

	/// <summary>
	/// Collects values from the smallest entry on, each next one given by Successor.
	/// </summary>
	private static List<object> InOrder(RedBlackTree tree)
	{
		List<object> items = new List<object>();
		for (HeapNode node = tree.MinEntry(); node != null; node = tree.Successor(node))
		{
			items.Add(node.Value);
		}
		return items;
	}

	[Fact]
	public void TheTreeKeepsItsEntriesInOrderThroughAddAndRemove()
	{
		// Orders by length, then by ordinal text: "pan" (3 letters) comes first, and "ares" <
		// "hera" < "zeus" among the 4-letter words.
		RedBlackTree tree = new RedBlackTree((IComparer)Comparer<string>.Create((a, b) => a.Length != b.Length ? a.Length - b.Length : string.CompareOrdinal(a, b)));
		foreach (string word in new[] { "hermes", "zeus", "ares", "apollo", "hera", "athena", "io", "poseidon" })
		{
			tree.Add(word);
		}
		tree.Remove("apollo");
		tree.Remove("io");
		tree.Add("pan");

		Assert.Equal(new object[] { "pan", "ares", "hera", "zeus", "athena", "hermes", "poseidon" }, InOrder(tree));
		Assert.Equal(7, tree.Count);
		Assert.Equal("hera", tree.Find("hera").Value);
		Assert.Null(tree.Find("apollo"));

		RedBlackTree2 numbers = new RedBlackTree2();
		for (int i = 0; i < 100; i++)
		{
			// 37 and 100 share no factor, so (i * 37) % 100 gives each of 0 to 99 once; removing
			// the even ones leaves 1, 3, …, 99.
			numbers.Add((i * 37) % 100);
		}
		for (int i = 0; i < 100; i += 2)
		{
			numbers.Remove(i);
		}
		List<int> odd = new List<int>();
		for (HeapNode node = numbers.MinEntry(); node != null; node = numbers.Successor(node))
		{
			odd.Add((int)node.Value);
		}
		Assert.Equal(50, odd.Count);
		for (int i = 0; i < 50; i++)
		{
			Assert.Equal(2 * i + 1, odd[i]);
		}
	}
}
