using Pulse.Events;

namespace Pulse.Rules
{
    /// <summary>
    /// Правило для сигнальных событий. Рассматривает сигнальные события как события без параметров. 
    /// Срабатывает, если имя сигнала и объект-источник сигнала события равен заданным в конструкторе значениям.
    /// </summary>
    public class SignalRule : AbstractRule, ISignalRule
    {
		/// <summary>
		/// Объект-отправитель сигнала, с которым сравнивается источник сигнала события.
		/// </summary>
        public object SignalSender
        {
            get { return _signalSender; }
        }

		/// <summary>
		/// Имя сигнала, с которым сравнивается источник сигнала события.
		/// </summary>
        public string SignalName
        {
            get { return _signalName; }
        }

		/// <summary>
		/// Stays null after the parameterless constructor until SetContext is called.
		/// </summary>
		private object _signalSender;
		private string _signalName;

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="signalSender">Объект-источник сигнала, с которым сравнивается источник сигнала события.</param>
		/// <param name="signalName">Имя сигнала, с которым сравнивается источник сигнала события.</param>
		public SignalRule(object signalSender, string signalName)
        {
			// The context can be replaced later through SetContext.
			SetContext(signalSender, signalName);
        }
		
		/// <summary>
		/// Конструктор.
		/// </summary>
		public SignalRule()
		{}
		
		/// <summary>
		/// Правило, что результат работы затем будет использован в условии.
		/// </summary>
        public override bool Test(Event e)
        {
			var evt = e as SignalEvent;
			// Name and sender are compared using the stored values, so a null name or sender
			// throws on the first SignalEvent.
			return evt != null && _signalName.Equals(evt.Name) && _signalSender.Equals(evt.Sender);
        }

		/// <summary>
		/// Задает имя сигнала и объект-отправитель, срабатывания правила от других событий будут проигнорированы.
		/// </summary>
		/// <param name="signalSender">Объект-отправитель сигнала, с которым сравнивается источник сигнала события</param>
		/// <param name="signalName">Имя сигнала, с которым сравнивается имя сигнального события.</param>
		public void SetContext(object signalSender, string signalName)
		{
			_signalSender = signalSender;
			_signalName = signalName;
		}
    }

    /// <summary>
    /// Правило для сигнального параметрического события. 
    /// Срабатывает, если имя сигнала и объект-источник сигнала события и параметры передаваемого события равны заданным в конструкторе значениям.
    /// </summary>
    public class SignalRule<T> : ParameterRule<T>, ISignalRule
        where T : System.IEquatable<T>
    {
		/// <summary>
		/// Объект-источник сигнала, с которым сравнивается источник сигнала события.
		/// </summary>
        public object SignalSender
        {
            get { return _signalSender; }
        }

		/// <summary>
		/// Имя сигнала, с которым сравнивается имя сигнала в событии.
		/// </summary>
        public string SignalName
        {
            get { return _signalName; }
        }

		private object _signalSender;
		private string _signalName;

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="signalSender">Объект-источник сигнала, с которым сравнивается источник сигнала события.</param>
		/// <param name="signalName">Имя сигнала, с которым сравнивается имя сигнала в событии.</param>
		/// <param name="param">Cравниваемый параметр.</param>
		public SignalRule(object signalSender, string signalName, T param) : base(param)
		{
			// The parameter is handled by the base class; only the signal context is stored here.
			SetContext(signalSender, signalName);
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="param">Cравниваемый параметр.</param>
		public SignalRule(T param) : this(null, null, param) {}

		/// <summary>
		/// Задает имя и объект-источник сигнала, срабатывания правила от других событий будут проигнорированы.
		/// </summary>
		/// <param name="signalSender">Объект-источник сигнала, с которым сравнивается источник сигнала события.</param>
		/// <param name="signalName">Имя сигнала, с которым сравнивается имя сигнального события.</param>
        public void SetContext(object signalSender, string signalName)
        {
			_signalSender = signalSender;
			_signalName = signalName;
        }

		/// <summary>
		/// Правило, что результат работы затем будет использован в условии.
		/// </summary>
        public override bool Test(Event e)
        {
			var evt = e as SignalEvent<T>;
			// Name and sender are checked before the parameters; base.Test repeats the cast as
			// ParamEvent<T>.
			return evt != null && _signalName.Equals(evt.Name) && _signalSender.Equals(evt.Sender) && base.Test(e);
        }
    }

	/// <summary>
	/// Правило для сигнальных событий с двумя параметрами.
	/// Срабатывает, если имя сигнала, объект-источник сигнала и параметры передаваемого события равны заданным в конструкторе значениям.
	/// </summary>
	public class SignalRule<T, U> : ParameterRule<T, U>, ISignalRule
		where T : System.IEquatable<T>
		where U : System.IEquatable<U>
	{
		/// <summary>
		/// Объект-источник сигнала, с которым сравнивается источник сигнала события.
		/// </summary>
		public object SignalSender
		{
			get { return _signalSender; }
		}

		/// <summary>
		/// Имя сигнала, с которым сравнивается имя сигнала в событии.
		/// </summary>
		public string SignalName
		{
			get { return _signalName; }
		}

		private object _signalSender;
		private string _signalName;

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="signalSender">Объект-источник сигнала, с которым сравнивается источник сигнала события.</param>
		/// <param name="signalName">Имя сигнала, с которым сравнивается имя сигнала в событии.</param>
		/// <param name="firstParam">Первый сравниваемый параметр.</param>
		/// <param name="secondParam">Второй сравниваемый параметр.</param>
		public SignalRule(object signalSender, string signalName, T firstParam, U secondParam) : base(firstParam, secondParam)
		{
			SetContext(signalSender, signalName);
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="firstParam">Первый сравниваемый параметр.</param>
		/// <param name="secondParam">Второй сравниваемый параметр.</param>
		public SignalRule(T firstParam, U secondParam) : this(null, null, firstParam, secondParam) {}

		/// <summary>
		/// Задает имя и объект-источник сигнала, срабатывания правила от других событий будут проигнорированы.
		/// </summary>
		/// <param name="signalSender">Объект-источник сигнала, с которым сравнивается источник сигнала события.</param>
		/// <param name="signalName">Имя сигнала, с которым сравнивается имя сигнального события.</param>
		public void SetContext(object signalSender, string signalName)
		{
			_signalSender = signalSender;
			_signalName = signalName;
		}

		/// <summary>
		/// Правило, что результат работы затем будет использован в условии.
		/// </summary>
		public override bool Test(Event e)
		{
			var evt = e as SignalEvent<T, U>;
			// Name and sender are checked first, then the parameters through the base class.
			return evt != null && _signalName.Equals(evt.Name) && _signalSender.Equals(evt.Sender) && base.Test(e);
		}
	}

	/// <summary>
	/// Правило для сигнальных событий с тремя параметрами.
	/// Срабатывает, если имя сигнала, объект-источник сигнала и параметры передаваемого события равны заданным в конструкторе значениям.
	/// </summary>
	public class SignalRule<T, U, V> : ParameterRule<T, U, V>, ISignalRule
		where T : System.IEquatable<T>
		where U : System.IEquatable<U>
		where V : System.IEquatable<V>
	{
		/// <summary>
		/// Объект-источник сигнала, с которым сравнивается источник сигнала события.
		/// </summary>
		public object SignalSender
		{
			get { return _signalSender; }
		}

		/// <summary>
		/// Имя сигнала, с которым сравнивается имя сигнала в событии.
		/// </summary>
		public string SignalName
		{
			get { return _signalName; }
		}

		private object _signalSender;
		private string _signalName;

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="signalSender">Объект-источник сигнала, с которым сравнивается источник сигнала события.</param>
		/// <param name="signalName">Имя сигнала, с которым сравнивается имя сигнала в событии.</param>
		/// <param name="firstParam">Первый сравниваемый параметр.</param>
		/// <param name="secondParam">Второй сравниваемый параметр.</param>
		/// <param name="thirdParam">Третий сравниваемый параметр.</param>
		public SignalRule(object signalSender, string signalName, T firstParam, U secondParam, V thirdParam)
			: base(firstParam, secondParam, thirdParam)
		{
			SetContext(signalSender, signalName);
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="firstParam">Первый сравниваемый параметр.</param>
		/// <param name="secondParam">Второй сравниваемый параметр.</param>
		/// <param name="thirdParam">Третий сравниваемый параметр.</param>
		public SignalRule(T firstParam, U secondParam, V thirdParam) : this(null, null, firstParam, secondParam, thirdParam) {}

		/// <summary>
		/// Задает имя и объект-источник сигнала, срабатывания правила от других событий будут проигнорированы.
		/// </summary>
		/// <param name="signalSender">Объект-источник сигнала, с которым сравнивается источник сигнала события.</param>
		/// <param name="signalName">Имя сигнала, с которым сравнивается имя сигнального события.</param>
		public void SetContext(object signalSender, string signalName)
		{
			_signalSender = signalSender;
			_signalName = signalName;
		}

		/// <summary>
		/// Правило, что результат работы затем будет использован в условии.
		/// </summary>
		public override bool Test(Event e)
		{
			var evt = e as SignalEvent<T, U, V>;
			// Name and sender are checked first, then the parameters through the base class.
			return evt != null && _signalName.Equals(evt.Name) && _signalSender.Equals(evt.Sender) && base.Test(e);
		}
	}
}
