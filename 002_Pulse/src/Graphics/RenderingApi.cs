/*
 * Rendering backends to choose from, including a Null one.
 */
namespace Pulse.Graphics
{
    public enum RenderingApi
    {
        Null,
        OpenGles2,
        OpenGles3,
        DirectX11
    }
}
