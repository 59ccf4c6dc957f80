namespace Pulse
{
    /// <summary>
    /// The result of a generic function that has nothing to return.
    /// </summary>
    public struct Null
    {
        public static readonly Null Nothing = new Null();
    }
}
