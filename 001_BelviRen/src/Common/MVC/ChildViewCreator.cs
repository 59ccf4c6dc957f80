/*
 * Hands out child views, building them ahead of demand on thread-pool tasks into a fixed array of
 * MaxItems slots. The first initialSize views are built at once, and each later segment starts
 * when requests reach a trigger index inside the segment before it. Each call takes the next slot;
 * an unbuilt slot, or one past MaxItems, is served by calling the creator directly, so the creator
 * must be callable from any thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pulse.Scene;

namespace BelviRen.Common.MVC
{
    public class ChildViewCreator<TView> : IChildViewCreator<TView>
        where TView : Node
    {
        private readonly TView[] _cache;
        private readonly bool[] _completed;
        private readonly Func<TView> _creator;
        /// <summary>
        /// Keys are trigger indexes; values are the slot ranges to build when those indexes are
        /// reached.
        /// </summary>
        private readonly Dictionary<int, CacheRange> _cacheSegments = new Dictionary<int, CacheRange>();
        private readonly int _maxItems;
        private int _lastIndex = -1;


        public ChildViewCreator(Func<TView> creator, int initialSize, int maxItems)
        {
            _creator = creator;
            _maxItems = maxItems;
            _cache = new TView[MaxItems];
            _completed = new bool[MaxItems];

            var previousCache = initialSize;
            var segmentSize = initialSize;
            while (segmentSize < MaxItems)
            {
                // With initialSize 10 and maxItems 40 the loop adds 5→slots 10–19, 15→20–25,
                // 23→26–29, 28→30–32, 32→33–35, 35→36–38 and 38→39–41, each trigger half the
                // previous segment's length before the new segment starts.
                var cacheFrom = segmentSize - previousCache / 2;
                previousCache = Math.Max(3, (MaxItems - segmentSize) / 3);
                _cacheSegments[cacheFrom] = new CacheRange(segmentSize, previousCache);
                segmentSize += previousCache;
            }

            if (initialSize > 0)
            {
                Task.Run(() => PrepareCache(new CacheRange(0, initialSize)));
            }
        }

        public int MaxItems
        {
            get { return _maxItems; }
        }


        private void PrepareCache(CacheRange range)
        {
            // The i < _maxItems bound clips the last segment, as with slots 39–41 when maxItems is
            // 40.
            for (int i = range.Start; i < range.Start + range.Count && i < _maxItems; i++)
            {
                _cache[i] = _creator();
                _completed[i] = true;
            }
        }

        public TView GetChildView()
        {
            // Interlocked.Increment gives each caller a distinct slot, so each cached view is
            // handed out at most once.
            int nextIndex = Interlocked.Increment(ref _lastIndex);
            if (nextIndex >= MaxItems)
                return _creator();

            if (_cacheSegments.ContainsKey(nextIndex))
            {
                Task.Run(() => PrepareCache(_cacheSegments[nextIndex]));
            }

            if (_completed[nextIndex])
                return _cache[nextIndex];


            return _creator();
        }

        private struct CacheRange
        {
            public readonly int Start;
            public readonly int Count;

            public CacheRange(int start, int count)
            {
                Start = start;
                Count = count;
            }
        }
    }
}
