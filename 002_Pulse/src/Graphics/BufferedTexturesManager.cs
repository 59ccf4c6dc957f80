/*
 * Keeps several sets of textures, one set per buffering level, and rotates through them.
 * SetTextureData uploads into the next set in turn, and GetTextures returns the set filled last.
 * The public constructors all pass the protected one per-texture lambdas for size, format and
 * alpha. Where the device lacks non-power-of-two support, textures are allocated at the next power
 * of two. Data is still uploaded at the requested size into the top-left corner.
 */
using System;

namespace Pulse.Graphics
{
    public class BufferedTexturesManager : Disposable
    {
        private readonly Texture2D[][] _textures;
        private readonly int _bufferingLevel;
        private readonly Size[] _nonAdjustedSizes;
        private int _currentTextureSet;


        public BufferedTexturesManager(IGraphicsDevice device, int bufferingLevel, SurfaceFormat format,
            bool premultipliedAlpha, params Size[] sizes)
            : this(device, bufferingLevel, sizes.Length, sizes.Length, (i) => sizes[i],
                (i) => format, (i) => premultipliedAlpha)
        {
        }

        public BufferedTexturesManager(IGraphicsDevice device, int bufferingLevel, Size[] sizes,
            SurfaceFormat[] formats, bool[] premultipliedAlpha)
            : this(device, bufferingLevel, sizes.Length, formats.Length, (i) => sizes[i],
                (i) => formats[i], (i) => premultipliedAlpha[i])
        {
        }

        public BufferedTexturesManager(IGraphicsDevice device, int bufferingLevel, int textureCount, Size size,
            SurfaceFormat format, bool premultipliedAlpha)
            : this(device, bufferingLevel, textureCount, textureCount, (i) => size, (i) => format, (i) => premultipliedAlpha)
        {
        }

        protected BufferedTexturesManager(IGraphicsDevice device, int bufferingLevel, int textureCount, int formatsCount,
            Func<int, Size> getSize, Func<int, SurfaceFormat> getFormat, Func<int, bool> getAlphaInfo)
        {
            // At least one set is needed, and every texture needs a format. The params overload
            // passes sizes.Length twice, so only the level can fail there.
            if (bufferingLevel < 1 || textureCount != formatsCount)
                throw new ArgumentException();

            _bufferingLevel = bufferingLevel;
            // -1 makes the first SetTextureData pick set 0; GetTextures before that indexes -1 and
            // throws IndexOutOfRangeException.
            _currentTextureSet = -1;
            _textures = new Texture2D[bufferingLevel][];

            // should the size be adjusted to power of 2
            var adjustToPow2 = (device.Info.Capabilities & GraphicsDeviceCapabilities.NonPow2Textures) == 0;

            _nonAdjustedSizes = new Size[textureCount];

            for (var i = 0; i < bufferingLevel; i++)
            {
                _textures[i] = new Texture2D[textureCount];

                for (var j = 0; j < textureCount; j++)
                {
                    var s = getSize(j);
                    // Every set uses the same sizes, so this array is rewritten with equal values
                    // for each set.
                    _nonAdjustedSizes[j] = s;

                    if (adjustToPow2)
                    {
                        // Example: 300x200 becomes 512x256.
                        s.Width = Pow2Adjust(s.Width);
                        s.Height = Pow2Adjust(s.Height);
                    }

                    _textures[i][j] = device.CreateTexture<Texture2D>(
                        getFormat(j), s.Width, s.Height, getAlphaInfo(j), IntPtr.Zero);
                }
            }
        }

        public Texture2D[] GetTextures()
        {
            return _textures[_currentTextureSet];
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            foreach (var v in _textures)
            {
                foreach (var w in v)
                    w.Dispose();
            }
        }

        /// <summary>
        /// Returns the smallest power of two not below number, and 1 for values up to 1. For
        /// example, 300 doubles through 256 to 512, while 256 stays 256.
        /// </summary>
        private int Pow2Adjust(int number)
        {
            int v;
            for (v = 1; v < number; v <<= 1)
                ;
            return v;
        }

        public void SetTextureData(params IntPtr[] textureData)
        {
            // Round robin: with 3 levels the set goes -1, 0, 1, 2, 0, and so on.
            _currentTextureSet = (_currentTextureSet + 1) % _bufferingLevel;

            // textureData needs one pointer per texture, in set order. Each upload covers only the
            // requested width and height at the origin.
            for (int i = 0; i < _textures[_currentTextureSet].Length; i++)
                _textures[_currentTextureSet][i].SetSubData(textureData[i], 0, 0, _nonAdjustedSizes[i].Width,
                    _nonAdjustedSizes[i].Height);
        }
    }
}
