using System;
using System.Collections.Generic;
using Pulse.Events;

namespace Pulse.Rules
{
    /// <summary>
    /// Правило для проверки параметров события. 
    /// Срабатывает, если параметр передаваемого события равен заданному в конструкторе значению.
    /// </summary>
    public class ParameterRule<T> : AbstractRule, IParameterRule where T : IEquatable<T>
    {
        /// <summary>
        /// Параметр, с которым сравниваются значения события.
        /// </summary>
        public T Param;

        /// <summary>
        /// Функциональный объект-сравниватель.
        /// </summary>
        public Func<T, T, bool> Comparer;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="param">Значение параметра.</param>
        public ParameterRule(T param)
        {
            Param = param;
            // Defaults to the Comparers.Equals comparer; the public field can be replaced to
            // change the match.
            Comparer = Comparers.Equals;
        }

        /// <summary>
        /// Кол-во параметров.
        /// </summary>
        public int ParametersCount 
        {
            get { return 1; }
        }

        /// <summary>
        /// Правило, что результат работы затем будет использован в условии.
        /// </summary>
        public override bool Test(Event e)
        {
            var evt = e as ParamEvent<T>;

            // The event must be exactly a ParamEvent<T> or a subclass; an event of another type or
            // arity is false without calling the comparer.
            return evt != null && Comparer(evt.Param, Param);
        }
    }
    
    /// <summary>
    /// Правило для проверки параметров события. 
    /// Cработает, если параметры передаваемого события равны заданным в конструкторе значениям.
    /// </summary>
    public class ParameterRule<T, U> : AbstractRule, IParameterRule where T : IEquatable<T> where U : IEquatable<U>
    {
        /// <summary>
        /// Первый параметр, с которым сравнивается первый параметр события.
        /// </summary>
        public T Param1;

        /// <summary>
        /// Функциональный объект-сравниватель для первых параметров.
        /// </summary>
        public Func<T, T, bool> Comparer1;

        /// <summary>
        /// Второй параметр, с которым сравнивается второй параметр события.
        /// </summary>
        public U Param2;

        /// <summary>
        /// Функциональный объект-сравниватель для вторых параметров.
        /// </summary>
        public Func<U, U, bool> Comparer2;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="param1">Первое значение параметра.</param>
        /// <param name="param2">Второе значение параметра.</param>
        public ParameterRule(T param1, U param2)
        {
            Param1 = param1;
            Param2 = param2;
            // Each parameter has its own comparer, and each defaults to Comparers.Equals.
            Comparer1 = Comparers.Equals;
            Comparer2 = Comparers.Equals;
        }

        /// <summary>
        /// Кол-во параметров.
        /// </summary>
        public int ParametersCount
        {
            get { return 2; }
        }

        /// <summary>
        /// Правило, что результат работы затем будет использован в условии.
        /// </summary>
        public override bool Test(Event e)
        {
            var evt = e as ParamEvent<T, U>;

            // The event parameter is passed first and the rule parameter second, which matters for
            // comparers that are not symmetric.
            return evt != null && Comparer1(evt.Param1, Param1) && Comparer2(evt.Param2, Param2);
        }
    }

    /// <summary>
    /// Правило для проверки параметров события. 
    /// Срабатывает, если параметры передаваемого события равны заданным в конструкторе значениям.
    /// </summary>
    public class ParameterRule<T, U, V> : AbstractRule, IParameterRule where T : IEquatable<T> where U : IEquatable<U> where V : IEquatable<V>
    {
        /// <summary>
        /// Первый параметр, с которым сравнивается первый параметр события.
        /// </summary>
        public T Param1;

        /// <summary>
        /// Функциональный объект-сравниватель для первых параметров.
        /// </summary>
        public Func<T, T, bool> Comparer1;

        /// <summary>
        /// Второй параметр, с которым сравнивается второй параметр события.
        /// </summary>
        public U Param2;

        /// <summary>
        /// Функциональный объект-сравниватель для вторых параметров.
        /// </summary>
        public Func<U, U, bool> Comparer2;

        /// <summary>
        /// Третий параметр, с которым сравнивается третий параметр события.
        /// </summary>
        public V Param3;

        /// <summary>
        /// Функциональный объект-сравниватель для третье параметров.
        /// </summary>
        public Func<V, V, bool> Comparer3;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="param1">Первое значение параметра.</param>
        /// <param name="param2">Второе значение параметра.</param>
        /// <param name="param3">Третье значение параметра.</param>
        public ParameterRule(T param1, U param2, V param3)
        {
            Param1 = param1;
            Param2 = param2;
            Param3 = param3;
            // Each parameter has its own comparer, and each defaults to Comparers.Equals.
            Comparer1 = Comparers.Equals;
            Comparer2 = Comparers.Equals;
            Comparer3 = Comparers.Equals;
        }

        /// <summary>
        /// Кол-во параметров.
        /// </summary>
        public int ParametersCount
        {
            get { return 3; }
        }

        /// <summary>
        /// Правило, что результат работы затем будет использован в условии.
        /// </summary>
        public override bool Test(Event e)
        {
            var evt = e as ParamEvent<T, U, V>;

            // Stops at the first comparer that returns false.
            return evt != null && Comparer1(evt.Param1, Param1) && Comparer2(evt.Param2, Param2) && Comparer3(evt.Param3, Param3);
        }
    }
}
