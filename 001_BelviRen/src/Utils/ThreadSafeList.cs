/*
 * A list wrapper whose every operation runs under one private lock object, so adds, removes and
 * lookups from several threads never overlap.
 */
using System;
using System.Collections.Generic;

namespace BelviRen.Utils
{
    public sealed class ThreadSafeList<T>
    {
        private List<T> m_list = new List<T>();
        private object m_lock = new object();

        public void Add( T value )
        {
            lock ( m_lock )
            {
                m_list.Add( value );
            }
        }

        public bool TryRemove( T value )
        {
            lock ( m_lock )
            {
                // Removes only the first item equal to value and returns false when none matches.
                return m_list.Remove( value );
            }
        }

        /// <summary>
        /// FindAll returns a new list, so later changes to this collection do not show up in the
        /// result, though reference-type items are still shared.
        /// </summary>
        public List<T> TryGetList( Predicate<T> predicate )
        {
            lock ( m_lock )
            {
                return m_list.FindAll( predicate );
            }
        }

        public T TryGet( Predicate<T> predicate )
        {
            lock ( m_lock )
            {
                // Returns default(T) when nothing matches, which cannot be told apart from a
                // stored default value.
                return m_list.Find( predicate );
            }
        }

        public bool TryGet( int index, out T value )
        {
            lock ( m_lock )
            {
                // An index at or past Count yields false with value set to default(T) instead of
                // throwing.
                if ( index < m_list.Count )
                {
                    value = m_list[index];
                    return true;
                }

                value = default( T );
                return false;
            }
        }
    }
}
