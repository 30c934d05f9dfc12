/*
 * Declares two generic graph callbacks: a node processor that has a second method,
 * visitNodeFromPrimArray, and a getter that lists a node's sub-nodes.
 */
using System.Collections.Generic;

namespace ni.algo.graph
{
    //=========================================
    //				INodeProcessor
    //=========================================
    public interface INodeProcessor<TValue>
    {
        void processNode(Node<TValue> node);
        void visitNodeFromPrimArray(Node<TValue> node);
    }

    public interface SubNodesGetter<TValue>
    {
        List<Node<TValue>> getSubNodes(Node<TValue> node);
    }
}
