/*
 * Keeps the rival state shared across threads, with every access going through one lock object.
 * There is a list of rival objects offered for bragging, a list of collected social ids, and an
 * overtaken array set from outside. Add records both the rival and its id. Either Remove drops
 * only the rival, so its id stays collected until Clear. The list getters return snapshots, while
 * the overtaken array is handed out as the same reference.
 */
using System.Collections.Generic;
using System.Linq;

using BelviRen.Play.Rivals;

namespace BelviRen.Common
{
    public class RivalsHolder
    {
        /// <summary>
        /// Null until SetOvertakenRivals runs; the array is stored and returned by reference, so
        /// callers holding it see any later change to its contents.
        /// </summary>
        private string[]      _overtaken;
        private object        _lock = new object();
        private List<GameRival>  _rivals           = new List<GameRival>();
        private List<string> _collectedRivals = new List<string>();

        public List<string> GetCollectedRivals()
        {
            lock (_lock)
            {
                // Copying under the lock lets callers iterate the result while other threads keep
                // adding or removing.
                List<string> ret = new List<string>();
                ret.AddRange(_collectedRivals);
                return ret;
            }
        }

        public string[] GetOvertakenRivals()
        {
            lock (_lock)
            {
                return _overtaken;
            }
        }

        public void SetOvertakenRivals(string[] overtaken)
        {
            lock(_lock)
            {
                _overtaken = overtaken;
            }
        }

        public List<GameRival> GetRivalsToBrag()
        {
            lock(_lock)
            {
                List<GameRival> ret = new List<GameRival>();
                ret.AddRange(_rivals);
                return ret;
            }
        }

        public void Add(GameRival rival)
        {
            lock(_lock)
            {
                // Rival and id lists are deduplicated separately, so re-adding a removed rival
                // appends it again to _rivals without duplicating its id.
                if(!_rivals.Contains(rival))
                {
                    _rivals.Add(rival);
                }
                if (!_collectedRivals.Contains(rival.SocialId))
                {
                    _collectedRivals.Add(rival.SocialId);
                }
            }
        }

        public void Remove(GameRival rival)
        {
            lock(_lock)
            {
                if(_rivals.Contains(rival))
                {
                    _rivals.Remove(rival);
                }
            }
        }

        public void Remove(string socialId)
        {
            lock(_lock)
            {
                // Only the first rival with that SocialId is removed, and its id remains in
                // _collectedRivals.
                GameRival rival = _rivals.FirstOrDefault(r => r.SocialId == socialId);
                if(rival != null)
                {
                    _rivals.Remove(rival);
                }
            }
        }

        public void Clear()
        {
            lock(_lock)
            {
                // The only place collected ids are reset; _overtaken is left unchanged.
                _rivals.Clear();
                _collectedRivals.Clear();
            }
        }
    }
}
