/*
 * Exposes a settable IOutput of T; T is invariant here, unlike in IOutput.
 */
namespace Pulse.Scene.Output
{
	public interface IOutputHolder<T>
	{
		IOutput<T> Output { get; set; }
	}
}
