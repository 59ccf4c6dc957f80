/*
 * Named signal events that record a sender object and a name, optionally with one to three payload
 * values. The generic variants derive from the matching ParamEvent rather than from SignalEvent,
 * so a check for SignalEvent matches only the parameterless form. That is also why each class
 * declares its own Sender and Name.
 */
namespace Pulse.Events
{
    public class SignalEvent : Event
    {
        #region Public fields

        public readonly object Sender;
        public readonly string Name;
		
		#endregion

		#region Constructors

		public SignalEvent(object sender, string name)
		{
            this.Sender = sender;
			this.Name = name;
		}
		#endregion
    }

    /// <summary>
    /// Its payload sits in ParamEvent's Param field.
    /// </summary>
    public class SignalEvent<T>: ParamEvent<T>
    {
        #region Public fields

        public readonly object Sender;
        public readonly string Name;
		
		#endregion

		#region Constructors

		public SignalEvent(object sender, string name, T param) : base(param)
		{
            this.Sender = sender;
			this.Name = name;
		}
		#endregion
    }

    public class SignalEvent<T,U>: ParamEvent<T,U>
    {
        #region Public fields

        public readonly object Sender;
        public readonly string Name;
		
		#endregion

		#region Constructors

		public SignalEvent(object sender, string name, T param1, U param2) : base(param1, param2)
		{
            this.Sender = sender;
			this.Name = name;
		}
		#endregion
    }

    public class SignalEvent<T,U,V>: ParamEvent<T,U,V>
    {
        #region Public fields

        public readonly object Sender;
        public readonly string Name;
		
		#endregion

		#region Constructors

		public SignalEvent(object sender, string name, T param1, U param2, V param3) : base(param1, param2, param3)
		{
            this.Sender = sender;
			this.Name = name;
		}
		#endregion
    }
}
