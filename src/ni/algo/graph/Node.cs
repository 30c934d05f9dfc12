/*
 * Graph vertex holding a value, a neighbor list without duplicates, and the weight and predecessor
 * a wave search writes into it.
 */
using System.Collections.Generic;

namespace ni.algo.graph
{
	public class Node<T>
	{
		private readonly T myValue;
		private readonly List<Node<T>> myLinks = new List<Node<T>>();

		internal int myWaveWeight;
		internal Node<T> myWavePrevious;

		public Node(T value)
		{
			myValue = value;
			clearState();
		}

		public T getValue()
		{
			return myValue;
		}

		public List<Node<T>> getLinks()
		{
			return myLinks;
		}

		public void addLink(Node<T> node)
		{
			if (!myLinks.Contains(node))
			{
				myLinks.Add(node);
			}
		}

		internal void clearState()
		{
			// MaxValue marks a node the wave has not reached, so any real path weight is smaller.
			myWaveWeight = int.MaxValue;
			myWavePrevious = null;
		}
	}
}
