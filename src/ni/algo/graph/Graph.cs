/*
 * Undirected graph keyed by value: each value maps to one node created on first use, and connect
 * links the two nodes both ways. Nodes carry per-search state that clearNodeStates resets across
 * the graph.
 */
using System.Collections.Generic;

namespace ni.algo.graph
{
	public class Graph<T>
	{
		private readonly Dictionary<T, Node<T>> myNodes = new Dictionary<T, Node<T>>();

		public Node<T> addNode(T value)
		{
			Node<T> node;
			if (!myNodes.TryGetValue(value, out node))
			{
				node = new Node<T>(value);
				myNodes.Add(value, node);
			}
			return node;
		}

		public void connect(T first, T second)
		{
			Node<T> firstNode = addNode(first);
			Node<T> secondNode = addNode(second);
			firstNode.addLink(secondNode);
			secondNode.addLink(firstNode);
		}

		public Node<T> getNode(T value)
		{
			Node<T> node;
			// A null value gives null here instead of the exception a dictionary throws for a null
			// key.
			if (value == null || !myNodes.TryGetValue(value, out node))
			{
				return null;
			}
			return node;
		}

		public int getNodesCount()
		{
			return myNodes.Count;
		}

		public void clearNodeStates()
		{
			foreach (Node<T> node in myNodes.Values)
			{
				node.clearState();
			}
		}
	}
}
