/*
 * Exposes an array of T, where T is covariant.
 */
namespace Pulse
{
    public interface IArrayHolder<out T>
    {
        T[] Array { get; }
    }
}
