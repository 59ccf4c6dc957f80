/*
 * A type whose only instance is Value, because its constructor is private.
 */
namespace BelviRen.Utils
{
    public class NullType
    {
        private NullType(){}

        public static readonly NullType Value = new NullType();
    }
}
