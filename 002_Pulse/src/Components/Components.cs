/*
 * Pairs an array of T with a separate integer count.
 */
namespace Pulse.Components
{
    public struct Components<T>
    {
        public T[] Collection;
        public int Count;
    }
}
