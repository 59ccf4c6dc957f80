/*
 * Masks with one frame from a texture sheet. Initialization loads the sheet named by
 * TextureSheetName and keeps its frame array. Each Draw copies the texture and source rectangle of
 * the frame chosen by Frame into the mask model before the base draw, so Frame can change between
 * draws without a reload.
 */
using Pulse.Components;
using Pulse.Content;
using Pulse.Graphics;
using Pulse.Graphics.Batching;

namespace Pulse.Scene
{
    public class MaskTextureSheetNode : MaskModelNode
    {
        public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

        /// <summary>
        /// Stays null when no sheet name is set or the load returns null, and Draw then leaves the
        /// mask model untouched.
        /// </summary>
        private TextureFrame[] _frames;

        public string TextureSheetName;
        public int Frame;

        public MaskTextureSheetNode(Game game, IContentManager manager) : base(game, manager)
        {
        }

        public override PropertyMap GetPropertyMap()
        {
            return PropertyMap;
        }

        protected static PropertyMap RegisterProperties(PropertyMap map)
        {
            map.Register<MaskTextureSheetNode, string>("TextureSheetName", delegate (MaskTextureSheetNode o, string v) { o.TextureSheetName = v; }, delegate (MaskTextureSheetNode o) { return o.TextureSheetName; }, null);
            map.Register<MaskTextureSheetNode, int>("Frame", delegate (MaskTextureSheetNode o, int v) { o.Frame = v; }, delegate (MaskTextureSheetNode o) { return o.Frame; }, 0);

            return MaskModelNode.RegisterProperties(map);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            if (!string.IsNullOrEmpty(TextureSheetName))
            {
                TextureSheet textureSheet = ContentManager.Load<TextureSheet>(TextureSheetName);

                if (textureSheet != null)
                {
                    _frames = textureSheet.FrameArray;
                }
            }
        }

        public override void Draw(GameTime time, Batcher batcher)
        {
            if (_frames != null)
            {
                // Frame indexes the array directly, so it must lie from 0 to the frame count minus
                // one; with three frames, the valid values are 0, 1 and 2.
                MaskModel.MaskTexture = _frames[Frame].Texture;
                MaskModel.SourceFrame = _frames[Frame].SourceRectangle;
            }

            base.Draw(time, batcher);
        }
    }
}
