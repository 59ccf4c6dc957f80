/*
 * Nothing is one shared instance per T with HasValue false and a default Value; the public
 * constructor always sets HasValue true, even for null.
 */
#region Usings
#endregion


namespace BelviRen.Network
{
    internal class MaybeImpl<T> : Maybe<T>
    {
        #region Fields
        public static readonly MaybeImpl<T> Nothing = new MaybeImpl<T>();
        #endregion

        #region Constructors
        private MaybeImpl()
        {
        }

        public MaybeImpl(T value)
        {
            Value = value;
            HasValue = true;
        }
        #endregion

        #region Properties
        public T Value { get; private set; }

        public bool HasValue { get; private set; }
        #endregion
    }
}
