namespace Pulse.Images
{
    /// <summary>
    /// How to decode an image: with Scale set it is resized to OutWidth x OutHeight.
    /// </summary>
    public class ImageOption
    {
        public bool Scale;
        public int OutWidth;
        public int OutHeight;
    }
}
