/*
 * A radix tree that maps string keys to data. Each edge holds a run of characters, and children
 * are indexed by their first character. Insert splits an edge when a new key shares only part of
 * it. Find walks the edges and also accepts a key that ends partway into one, and the found node's
 * whole subtree is returned, so Find works as a prefix search. Keys are views into the inserted
 * strings, so walking the tree copies no substrings.
 */
using System;
using System.Collections.Generic;
using BelviRen.Social.Utils;

namespace BelviRen.Utils
{
    public class PrefixTree<T>
    {
        public PrefixTree()
        {
            _root = new Node();
        }

        public void Insert(string key, T data)
        {
            Node.Add(_root, new Substring(key), data);
        }

        public int Count()
        {
            var count = 0;
            Node.Count(_root, ref count);
            return count;
        }

        public IEnumerable<T> Find(string key)
        {
            Node result;
            // Returns null, not an empty sequence, when no key matches.
            return Node.Find(_root, new Substring(key), out result) ? Node.GetData(result) : null;
        }

        /// <summary>
        /// A window of Length characters starting at Start in String. The default value has a null
        /// String and a Length of zero.
        /// </summary>
        private struct Substring
        {
            public Substring(string str)
                : this(str, 0, str.Length)
            {
            }

            public Substring(string str, int start, int len)
            {
                String = str;
                Start = start;
                Length = len;
            }

            public readonly int Start;
            public readonly int Length;
            public readonly string String;

            /// <summary>
            /// Returns the length of the common prefix of the two windows: "tea" against "ten"
            /// gives 2.
            /// </summary>
            public int StartsWith(PrefixTree<T>.Substring otherStr)
            {
                int minLength = Math.Min(Length, otherStr.Length);
                int firstDivertedIndex = 0;
                for (; firstDivertedIndex < minLength; firstDivertedIndex += 1)
                {
                    if (otherStr.String[firstDivertedIndex + otherStr.Start] != String[firstDivertedIndex + Start])
                    {
                        break;
                    }
                }
                return firstDivertedIndex;
            }

            public override string ToString()
            {
                return String.Substring(Start, Length);
            }
        }

        private class Node
        {
            public Node() : this(new Substring(), default(T))
            {
            }

            private Node(Substring key, T data = default(T))
            {
                _key = key;
                _data = data;
                _children = new Dictionary<char, Node>();
            }

            /// <summary>
            /// An empty remainder stores the data at this node, replacing any earlier value for the
            /// same key.
            /// </summary>
            internal static void Add(Node node, Substring key, T data)
            {
                if (key.Length == 0)
                {
                    node._data = data;
                    return;
                }

                Node child;
                if (node._children.TryGetValue(key.String[key.Start], out child))
                {
                    // This is at least 1, because the child was found by the key's first
                    // character. So when the edge is not fully matched, the split branch below is
                    // the one taken.
                    var divergentIndex = child._key.StartsWith(key);
                    if (divergentIndex == child._key.Length)
                    {
                        Add(child, new Substring(key.String, key.Start + divergentIndex, key.Length - divergentIndex), data);
                    }
                    else if (divergentIndex > 0)
                    {
                        // Splits the edge. Inserting "ten" beside "tea" makes a node "te" that
                        // holds the old child, now shortened to "a", and the remainder "n" then
                        // becomes a new child of "te".
                        var n = new Node(new Substring(child._key.String, child._key.Start, divergentIndex));
                        child._key = new Substring(child._key.String, child._key.Start + divergentIndex,
                            child._key.Length - divergentIndex);
                        n._children.Add(child._key.String[child._key.Start], child);
                        node._children[n._key.String[n._key.Start]] = n;
                        Add(n, new Substring(key.String, key.Start + divergentIndex, key.Length - divergentIndex), data);
                    }
                }
                else
                {
                    var n = new Node(key, data);
                    node._children.Add(key.String[key.Start], n);
                }
            }

            internal static bool Find(Node node, Substring key, out Node result)
            {
                if (key.Length == 0)
                {
                    result = node;
                    return true;
                }

                Node child;
                if (node._children.TryGetValue(key.String[key.Start], out child))
                {
                    var divergentIndex = child._key.StartsWith(key);
                    if (divergentIndex == child._key.Length)
                    {
                        return Find(child, new Substring(key.String, key.Start + divergentIndex, key.Length - divergentIndex), out result);
                    }
                    else if (divergentIndex > 0 && (key.Length - divergentIndex) == 0)
                    {
                        result = child;
                        return true;
                    }
                }

                result = null;
                return false;
            }

            internal static IEnumerable<T> GetData(Node node)
            {
                // Data equal to default(T), such as null or 0, counts as empty and is never
                // returned.
                if (!EqualityComparer<T>.Default.Equals(node._data, default(T)))
                    yield return node._data;

                foreach (var child in node._children)
                    foreach (var data in GetData(child.Value))
                        yield return data;
            }

            /// <summary>
            /// Counts nodes, not stored keys: after inserting "tea" and "ten", the root, "te", "a"
            /// and "n" give a count of 4.
            /// </summary>
            internal static void Count(PrefixTree<T>.Node node, ref int count)
            {
                count++;

                foreach (var child in node._children)
                {
                    Count(child.Value, ref count);
                }
            }

            public override string ToString()
            {
                return _key.ToString();
            }

            private readonly Dictionary<char, Node> _children;
            private T _data;
            private Substring _key;
        }

        private readonly Node _root;
    }
}
