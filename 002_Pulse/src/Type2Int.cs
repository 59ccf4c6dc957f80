/*
 * Gives each type an int id in order of first request, starting at 0, under a lock on the table; a
 * type asked for again gets its earlier id. For types A, B, A the ids are 0, 1, 0, and LastFreeId
 * is then 2.
 */
using System;
using System.Collections.Generic;

namespace Pulse
{
    public class Type2Int
    {
		private int _lastFreeId;

		public static readonly Type2Int Default = new Type2Int();

		//GENRIC TYPE [BIT] AND TABLE
		private readonly Dictionary<Type, int> _dictionary = new Dictionary<Type, int>(50);
		
		public int LastFreeId
		{
			get
			{
				return _lastFreeId;
			}
		}

		public int GetId<T>()
        {
			return GetId(typeof(T));
        }

		public int GetId(Type type)
        {
			int id;
			lock(_dictionary)
            {
				if (!_dictionary.TryGetValue(type, out id))
				{
					id = _lastFreeId;
					_dictionary.Add(type, id);
					_lastFreeId++;
				}
			}

			return id;
        }
	}
}
