/*
 * Contravariant sink, through the in modifier, that receives data of type T via SetData.
 */
namespace Pulse.Scene.Output
{
	public interface IOutput<in T>
	{
		void SetData(T data);
	}
}
