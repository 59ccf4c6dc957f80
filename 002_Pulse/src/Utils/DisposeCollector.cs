/*
 * Groups disposables under an owner object. DisposeAndRemove disposes an owner's group in the
 * order the items were added and then forgets it. Owners are held weakly, so if an owner is
 * collected first its list is simply dropped and nothing in it is disposed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Pulse.Utils
{
    public class DisposeCollector
    {
        private readonly ConditionalWeakTable<object, List<IDisposable>> _disposableOwnershipTable;

        public DisposeCollector()
        {
            _disposableOwnershipTable = new ConditionalWeakTable<object, List<IDisposable>>();
        }

        public T Add<T>(object key, T obj) where T: IDisposable
        {
            List<IDisposable> disposables = _disposableOwnershipTable.GetOrCreateValue(key);
            disposables.Add(obj);
            return obj;
        }

        public T Remove<T>(object key, T obj) where T : IDisposable
        {
            // Creates an empty list when the key has none, so removing from an unknown owner does
            // nothing.
            List<IDisposable> disposables = _disposableOwnershipTable.GetOrCreateValue(key);
            disposables.Remove(obj);
            return obj;
        }

        public void DisposeAndRemove(object key)
        {
            List<IDisposable> disposables;
            _disposableOwnershipTable.TryGetValue(key, out disposables);

            if (disposables != null)
            {
                for (int i = 0; i < disposables.Count; i++)
                {
                    disposables[i].Dispose();
                }
                // Dropping the entry means a later Add for the same owner starts a fresh list.
                _disposableOwnershipTable.Remove(key);
            }
        }
    }
}
