/*
 * Renders itself given a GameTime.
 */
namespace Pulse
{
    public interface IRenderable
    {
        void Render(GameTime time);
    }
}
