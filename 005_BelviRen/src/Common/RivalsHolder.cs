/*
 * Keeps a lock-guarded list of rival objects, a separate running list of every social id ever
 * added, and an overtaken-id array stored exactly as given. Add fills both lists, but both Remove
 * overloads drop only from the rival list, so an id stays collected until Clear empties both
 * lists. The two list getters return fresh copies made under the lock, so callers can iterate them
 * without holding it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelviRen.Play.Rivals;

namespace BelviRen.Common
{
    public class RivalsHolder
    {
        private object _lock = new object();

        private List<GameRival> _rivals = new List<GameRival>();
        /// <summary>
        /// Social ids are kept in the order they were first added, and Add skips duplicates.
        /// </summary>
        private List<string> _collectedRivals = new List<string>();
        private string[] _overtaken;

        public RivalsHolder()
        {

        }

        public List<string> GetCollectedRivals()
        {
            lock (_lock)
            {
                List<string> collected = new List<string>();
                collected.AddRange(_collectedRivals);

                return collected;
            }
        }

        public string[] GetOvertakenRivals()
        {
            lock (_lock)
            {
                // The stored array itself is returned, with no copy made here, so element changes
                // made by one caller are seen by every other reader.
                return _overtaken;
            }
        }

        public void SetOvertakenRivals(string[] overtaken)
        {
            lock (_lock)
            {
                _overtaken = overtaken;
            }
        }
        public List<GameRival> GetRivalsToBrag()
        {
            lock (_lock)
            {
                List<GameRival> collected = new List<GameRival>();
                collected.AddRange(_rivals);
                return collected;
            }
        }

        public void Add(GameRival rival)
        {
            lock (_lock)
            {
                // Contains uses GameRival equality, so the same rival added twice is stored once.
                // The id check below is separate, so a removed rival can come back into the rival
                // list without its id being listed twice.
                if (!_rivals.Contains(rival))
                    _rivals.Add(rival);

                if (!_collectedRivals.Contains(rival.SocialId))
                    _collectedRivals.Add(rival.SocialId);
            }
        }

        public void Remove(GameRival rival)
        {
            lock (_lock)
            {
                if (_rivals.Contains(rival))
                    _rivals.Remove(rival);
            }
        }

        public void Remove(string socialId)
        {
            lock (_lock)
            {
                // Only the first rival with a matching id is removed; if none matches, nothing
                // changes.
                var rival = _rivals.FirstOrDefault(r => r.SocialId == socialId);
                if (rival != null)
                    _rivals.Remove(rival);
            }
        }

        public void Clear()
        {
            lock (_lock)
            {
                _rivals.Clear();
                _collectedRivals.Clear();
            }
        }
    }
}
