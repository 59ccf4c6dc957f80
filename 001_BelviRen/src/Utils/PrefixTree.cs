/*
 * Maps string keys to values in a radix tree, where a lookup by prefix returns the values of every
 * key starting with it. Each node holds its key fragment as a view into the inserted string and
 * indexes children by the fragment's first character, so siblings never share a first character.
 * Insert splits a node when a new key diverges inside its fragment.
 */
using System;
using System.Collections.Generic;

namespace BelviRen.Utils
{
	public class PrefixTree<T>
	{
		private readonly Node _root;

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
			int count = 0;
			Node.Count(_root, ref count);
			return count;
		}

		public IEnumerable<T> Find(string key)
		{
			Node node;

			if (Node.Find(_root, new Substring(key), out node))
			{
				return Node.GetData(node);
			}

			// When nothing matches, the result is null, not an empty sequence.
			return null;
		}

		/// <summary>
		/// Start and Length describe a slice of String without copying it; only ToString builds a
		/// new string.
		/// </summary>
		private struct Substring
		{
			public readonly int Start;
			public readonly int Length;
			public readonly string String;

			public Substring(string str)
				: this(str, 0, str.Length)
			{}

			public Substring(string str, int start, int len)
			{
				String = str;
				Start = start;
				Length = len;
			}

			/// <summary>
			/// Returns the length of the common prefix, not a bool: "team" against "test" gives 2.
			/// </summary>
			public int StartsWith(Substring otherStr)
			{
				var minLen = Math.Min(Length, otherStr.Length);
				int len;
				for (len = 0; len < minLen; len++)
				{
					if (otherStr.String[len + otherStr.Start] != String[len + Start])
					{
						break;
					}
				}

				return len;
			}

			public override string ToString()
			{
				return String.Substring(Start, Length);
			}
		}

		private class Node
		{
			private readonly Dictionary<char, Node> _children;
			private T _data;
			private Substring _key;

			public Node()
				: this(default(Substring))
			{}

			private Node(Substring key, T data = default(T))
			{
				_key = key;
				_data = data;
				_children = new Dictionary<char, Node>();
			}

			internal static void Add(Node node, Substring key, T data)
			{
				// An exhausted key ends at this node, and inserting the same key again overwrites
				// its value.
				if (key.Length == 0)
				{
					node._data = data;
					return;
				}

				Node child;

				if (node._children.TryGetValue(key.String[key.Start], out child))
				{
					// child found

					// убираем префикс
					var len = child._key.StartsWith(key);

					if (len == child._key.Length)
					{
						// префикс текущего ключа полностью совпал, двигаемся дальше вглубь
						Add(child, new Substring(key.String, key.Start + len, key.Length - len), data);
						return;
					}

					// Split example: with child "team" and new key "test", len is 2. A node "te"
					// takes over the 't' slot, with children "am" and, after recursion, "st".
					if (len > 0)
					{
						// префикс текущего ключа совпал частично
						// создаём промежуточный узел для всей подстроки
						var mid = new Node(new Substring(child._key.String, child._key.Start, len));

						// в старый ключ оставляем только конечную часть
						child._key = new Substring(child._key.String, child._key.Start + len, child._key.Length - len);

						mid._children.Add(child._key.String[child._key.Start], child);
						node._children[mid._key.String[mid._key.Start]] = mid;

						// создаём ветку с остатком ключа
						Add(mid, new Substring(key.String, key.Start + len, key.Length - len), data);

						return;
					}
				}
				else
				{
					// child not found
					var newChile = new Node(key, data);

					node._children.Add(key.String[key.Start], newChile);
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
					var len = child._key.StartsWith(key);

					// полное совпадение префикса у ключа с младшими узлами, рекурсивный спуск
					if (len == child._key.Length)
					{
						return Find(child, new Substring(key.String, key.Start + len, key.Length - len), out result);
					}

					// Here the key ended inside the child's fragment: "tes" under "te" matches
					// child "st", whose subtree holds all keys with that prefix.
					if (len > 0 && key.Length - len == 0)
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
				// Values equal to null are not yielded. The walk then visits all descendants, so
				// one prefix can return several values.
				if (node._data != null)
				{
					yield return node._data;
				}

				foreach (var child in node._children)
				{
					foreach (var gData in GetData(child.Value))
					{
						yield return gData;
					}
				}
			}

			/// <summary>
			/// Counts nodes, including the root and split nodes, not inserted keys: after "team"
			/// and "test" the result is 4.
			/// </summary>
			internal static void Count(Node node, ref int count)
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
		}
	}
}
