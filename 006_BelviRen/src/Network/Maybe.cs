/*
 * Covariant optional-value contract; read Value only when HasValue is true.
 */
namespace BelviRen.Network
{
    public interface Maybe<out T>
    {
        T Value { get; }
        bool HasValue { get; }
    }
}
