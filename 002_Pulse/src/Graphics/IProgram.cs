namespace Pulse.Graphics
{
    /// <summary>
    /// Shader program the device draws with; the derived interfaces carry its parameters.
    /// </summary>
    public interface IProgram
    {
    }
}
