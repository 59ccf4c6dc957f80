using Pulse;
using Pulse.Graphics;
using Pulse.Scene;

namespace BelviRen.Utils
{
    static class ViewUtils
    {
        /// <summary>
        /// The nodes "bottom_width", "resize" and "scaling_mask" must exist. "top_width" may be
        /// absent. Returns the section width and the new mask height.
        /// </summary>
        public static Size Resize(Node node)
        {
            int height = (int)node.Game.RenderSupport.DefaultProjectionState.Description.ParallelProjection.Height; // window height (already rescaled to 800px)
            Node topWidth = node.FindById("top_width") ?? node.FindById("bottom_width"); // top status panel - fallback to bottom status panel if it isn't present
            Node bottomWidth = node.FindById("bottom_width"); // bottom status panel - rescaling depends on its height
            NinePatchNode resizeSection = node.FindById<NinePatchNode>("resize"); // the part which will be stretched to fill all available space

            int panelHeights = topWidth.BoundingRect.Height + bottomWidth.BoundingRect.Height;
            int width = resizeSection.SpriteRenderer.Size.Width;
            // Example: height 800 with panels of 100 and 150 leaves 550 for the stretched section.
            int height2 = height - panelHeights;

            float heightDiff = height2 - resizeSection.SpriteRenderer.Size.Height; // space which has to be filled

            // stretch size in both directions
            resizeSection.SpriteRenderer.Size = new Size(width, height2);

            var mask = node.FindById<MaskModelNode>("scaling_mask"); // this mask has to be stretched similarly to the previous part since its sizes depend on the sizes of resize element

            // Example: mask height 400 at scale 1 with a difference of +150 gives 550, so the new
            // Y scale is 1.375.
            float newMaskHeight = mask.MaskModel.Size.Height * mask.MaskModel.Scale.Y + heightDiff; // add difference to mask height
            mask.MaskModel.Scale = new Vector2D(mask.MaskModel.Scale.X, newMaskHeight / mask.MaskModel.Size.Height); // stretch mask's height keeping width the same
            float resultHeight = mask.MaskModel.Size.Height * mask.MaskModel.Scale.Y; // obtained stretched height

            return new Size(width, (int)resultHeight);
        }

        public static Joint CreateTextureMaskEffect(Game game, Texture2D texture)
        {
            var joint = (Joint)game.RenderSupport.EffectRegistrator.CreateEffect(typeof(IMask), typeof(IMultiTexture));

            // mask uses the second texture to set alpha values
            joint.SecondTexture = texture;
            // The mask takes its alpha from the second texture.
            joint.SecondTextureFunction = TextureFunction.MaskAlpha;

            return joint;
        }

        /// <summary>
        /// The node is removed with Keep before its wrapper is disposed, so it is not disposed
        /// along with the wrapper. It is then re-added to the wrapper's parent.
        /// </summary>
        public static void RaiseTop(this Node node)
        {
            var wrapper = node.Parent;
            wrapper.RemoveChild(node, ComponentRemoveMode.Keep);
            var level = wrapper.Parent;
            level.RemoveChild(wrapper, ComponentRemoveMode.Dispose);
            level.AddChild(node);
        }

        /// <summary>
        /// Find nodes matching pattern
        /// </summary>
        /// <typeparam name="T">Expected node type</typeparam>
        /// <param name="pattern">ID Pattern</param>
        /// <param name="count">Number of nodes to find</param>
        /// <returns>Matching nodes</returns>
        public static T[] FindByPattern<T>(this Node source, string pattern, int count) where T : Node
        {
            // Ids are built from the pattern with index 0 to count-1, for example "star_{0}" gives
            // star_0 and star_1.
            var result = new T[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = source.FindById<T>(string.Format(pattern, i));
            }

            return result;
        }
    }
}
