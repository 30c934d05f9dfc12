/*
 * Delegate type for a callback that is handed one data node at a time.
 */
namespace App.Data
{
	internal delegate void NodeVisitor(DataNode node);
}
