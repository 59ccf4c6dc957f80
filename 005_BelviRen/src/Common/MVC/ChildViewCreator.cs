/*
 * Hands out views by an increasing index and builds them ahead of time on background tasks, so
 * that later requests can take a ready instance. Indexes 0 to initialSize−1 are filled at
 * construction. Each later range is filled when the index equal to its trigger key is requested.
 * Requests past MaxItems, or for views not yet built, create a view directly.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pulse.Scene;

namespace BelviRen.Common.MVC {
	public class ChildViewCreator<TView> : IChildViewCreator<TView>
		where TView : Node {
		private readonly TView[] _cache;
		private readonly bool[] _completed;
		private readonly Func<TView> _creator;
		private readonly int _maxItems;

		private int _lastIndex = -1;

		private readonly Dictionary<int, CacheRange> _cacheSegments = new Dictionary<int, CacheRange>();

		public ChildViewCreator(Func<TView> creator, int initialSize, int maxItems) {
			_creator = creator;
			_maxItems = maxItems;

			_cache = new TView[MaxItems];
			_completed = new bool[MaxItems];

			int divLength = initialSize;
			int start = initialSize;

			// With initialSize 10 and maxItems 40, the first pass stores key 5 → range 10..19 and
			// the next stores key 15 → range 20..25; later ranges shrink down to a minimum of 3.
			while (start < MaxItems) {
				var newStart = start - divLength/2;
				divLength = Math.Max(3, (MaxItems - start)/3);

				_cacheSegments[newStart] = new CacheRange(start, divLength);

				start += divLength;
			}

			if (initialSize > 0) {
				Task.Run(() => { PrepareCache(new CacheRange(0, initialSize)); });
			}
		}

		private struct CacheRange {
			public readonly int Start;
			public readonly int Count;

			public CacheRange(int start, int count) {
				Start = start;
				Count = count;
			}
		}

		public int MaxItems {
			get { return _maxItems; }
		}

		private void PrepareCache(CacheRange range) {
			for (int i = range.Start; i < range.Start + range.Count && i < _maxItems; i++) {
				_cache[i] = _creator();
				_completed[i] = true;
			}
		}

		public TView GetChildView() {
			int nextIndex = Interlocked.Increment(ref _lastIndex);

			if (nextIndex >= MaxItems) {
				return _creator();
			}

			if (_cacheSegments.ContainsKey(nextIndex)) {
				Task.Run(() => { PrepareCache(_cacheSegments[nextIndex]); });
			}

			if (_completed[nextIndex]) {
				return _cache[nextIndex];
			}

			return _creator();
		}
	}
}
