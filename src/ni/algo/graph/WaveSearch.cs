/*
 * Finds a least-weight path between two nodes by queue-driven relaxation: a node is queued again
 * whenever a cheaper route reaches it, and entering a node costs getWeight of its value. The path
 * is then read back from the finish through predecessor links.
 */
using System;
using System.Collections.Generic;

namespace ni.algo.graph
{
	public static class WaveSearch<T>
	{
		// the nodes keep the wave's marks: the graph's clearNodeStates() comes before each search
		public static List<Node<T>> findPath(Node<T> start, Node<T> finish, Func<T, int> getWeight)
		{
			if (start == null || finish == null)
			{
				return null;
			}
			Queue<Node<T>> wave = new Queue<Node<T>>();
			start.myWaveWeight = 0;
			start.myWavePrevious = null;
			wave.Enqueue(start);
			while (wave.Count > 0)
			{
				Node<T> node = wave.Dequeue();
				List<Node<T>> links = node.getLinks();
				for (int i = 0; i < links.Count; i++)
				{
					Node<T> next = links[i];
					// The start's own weight is never added; only the nodes entered after it
					// count.
					int weight = node.myWaveWeight + getWeight(next.getValue());
					if (weight < next.myWaveWeight)
					{
						next.myWaveWeight = weight;
						next.myWavePrevious = node;
						wave.Enqueue(next);
					}
				}
			}
			// A finish without a predecessor was never reached, unless it is the start, which
			// gives a one-node path.
			if (finish != start && finish.myWavePrevious == null)
			{
				return null;
			}
			List<Node<T>> path = new List<Node<T>>();
			for (Node<T> node = finish; node != null; node = node.myWavePrevious)
			{
				path.Add(node);
			}
			path.Reverse();
			return path;
		}
	}
}
