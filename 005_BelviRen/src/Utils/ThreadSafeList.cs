/*
 * List wrapper that guards every operation with one private lock, so threads can add, remove and
 * search concurrently. Queries never hand out the inner list. TryGetList returns the new list
 * built by FindAll, which callers can iterate without holding the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace BelviRen.Utils
{
    public sealed class ThreadSafeList<T>
    {
        List<T> m_list = new List<T>();
        object m_lock = new object();

        public ThreadSafeList()
        {
        }
        
        
        public void Add(T value)
        {
            lock (m_lock)
            {
                m_list.Add(value);
            }
        }

        public bool TryRemove(T value)
        {
            lock (m_lock)
            {
                // Removes only the first element equal to the value; returns false when none is
                // present.
                return m_list.Remove(value);
            }
        }

        public List<T> TryGetList(Predicate<T> predicate)
        {
            lock (m_lock)
            {
                return m_list.FindAll(predicate);   
            }
        }
        
        public T TryGet(Predicate<T> predicate)
        {
            lock (m_lock)
            {
                // Returns default(T) when nothing matches, so a miss cannot be told apart from a
                // matching element whose value is default.
                return m_list.Find(predicate);   
            }   
        }
        
        public bool TryGet(int index, out T value)
        {
            lock (m_lock)
            {
                // The bounds check and the read share the same lock, so the index cannot go out of
                // range between them.
                if (index >= 0 && index < m_list.Count)
                {
                    value = m_list[index];
                    return true;
                }
                value = default(T);
                return false;   
            }
        }
        
        
    }
}
