/*
 * Fans a single SetData call out to every output given at construction, in array order; an empty
 * group does nothing at all.
 */
namespace Pulse.Scene.Output
{
    public class OutputGroup<T> : IOutput<T>
    {
        readonly IOutput<T>[] _outputs;
        public OutputGroup(params IOutput<T>[] outputs)
        {
            _outputs = outputs;
        }

        public void SetData(T data)
        {
            for (int i = 0; i < _outputs.Length; ++i)
                _outputs[i].SetData(data);
        }
    }
}
