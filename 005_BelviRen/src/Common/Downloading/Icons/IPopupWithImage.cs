/*
 * Lets a popup receive an image texture once one is available.
 */
using Pulse.Graphics;

namespace BelviRen.Common.Downloading.Icons
{
    public interface IPopupWithImage
    {
        void SetImage(Texture2D imageTexture);
    }
}
