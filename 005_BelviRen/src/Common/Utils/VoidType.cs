namespace BelviRen.Common.Utils
{
    /// <summary>
    /// Emulates C# void type as a type. Can be used as a '... -> void' function return type.
    /// </summary>
    public sealed class VoidType
    {
        /// <summary>
        /// Shared instance to return where a value is required.
        /// </summary>
        readonly static public VoidType Value = new VoidType();

        public VoidType() { }

        /// <summary>
        /// Does nothing.
        /// </summary>
        public void ToVoid() { }
    }
}
