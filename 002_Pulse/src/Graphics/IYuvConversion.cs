/*
 * Separate U, V and A textures, plus a scale for their texture coordinates.
 */
namespace Pulse.Graphics
{
    public interface IYuvConversion
    {
        Texture2D U { get; set; }

        Texture2D V { get; set; }

        Texture2D A { get; set; }

        Vector2D UvTexCoordScale { get; set; }
    }
}
