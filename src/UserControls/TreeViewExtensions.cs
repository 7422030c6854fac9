/*
 * Saves and restores which nodes of a tree are expanded. It records an identifier for each
 * expanded node and later expands the nodes whose identifiers match, walking the tree depth-first
 * through Descendants.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QuaviRio.UserControls
{
    public static class TreeViewExtensions
    {
        public static TProp[] GetExpansionState<TNode, TProp>(this TreeNodeCollection nodes,
            System.Func<TNode, TProp> identifier) where TNode : TreeNode =>
            nodes.Descendants<TNode>().Where(c => c.IsExpanded).Select(identifier).ToArray();

        public static void SetExpansionState<TNode, TProp>(this TreeNodeCollection nodes,
            System.Func<TNode, TProp> identifier,
            TProp[] expansionState) where TNode : TreeNode
        {
            // Each lookup is a linear Contains scan with default equality. Nodes missing from the
            // array are left as they are, not collapsed.
            foreach (var node in nodes.Descendants<TNode>())
                if (expansionState.Contains(identifier(node)))
                    node.Expand();
        }

        public static IEnumerable<T> Descendants<T>(this TreeNodeCollection c) where T : TreeNode =>
            c.OfType<T>().Descendants();

        public static IEnumerable<T> Descendants<T>(this IEnumerable<T> c) where T : TreeNode
        {
            var stack = new Stack<T>();

            foreach (T x in c.OfType<T>())
            {
                stack.Push(x);

                while (stack.Count > 0)
                {
                    var node = stack.Pop();
                    yield return node;

                    // Children are pushed in reverse so the first child pops first, giving
                    // top-down order. A child that is not of type T is skipped along with its
                    // whole subtree.
                    foreach (T i in node.Nodes.OfType<T>().Reverse())
                        stack.Push(i);
                }
            }
        }
    }
}
