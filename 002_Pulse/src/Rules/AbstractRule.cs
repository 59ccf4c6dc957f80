using Pulse.Events;

namespace Pulse.Rules
{
    /// <summary>
    /// Абстрактное правило.
    /// </summary>
    public abstract class AbstractRule
    {
		/// <summary>
		/// Правило, что результат работы затем будет использован в условии.
		/// </summary>
        public abstract bool Test(Event ev);

        /// <summary>
        /// Сбрасывает внутренее состояние.
        /// </summary>
        public virtual void Reset()
        {
        }
    }
}
