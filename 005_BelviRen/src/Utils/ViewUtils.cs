using System;
using System.Linq;
using Pulse;
using Pulse.Graphics.States;
using Pulse.Scene;

namespace BelviRen.Utils
{
    /// <summary>
    ///     Helper/extension class. Provides UI-related uitilies for screen resizing and nodes positioning.
    /// </summary>
    internal static class ViewUtils
    {
        /// <summary>
        ///     Resizes the view to fit the screen height.
        /// </summary>
        /// <param name="node">Node to resize.</param>
        public static Size Resize(this Node node)
        {
            int screenHeight;
            ProjectionDescription projectionDescription = node.Game.RenderSupport.DefaultProjectionState.Description;
            // Screen height in projection units. The panel fills it minus the two border nodes.
            screenHeight = (int) projectionDescription.ParallelProjection.Height;

            Node topWidthNode = node.FindById("top_width");
            Node bottomWidthNode = node.FindById("bottom_width");
            if (topWidthNode == null)
            {
                // Without a top border node, the bottom border height counts twice.
                topWidthNode = bottomWidthNode;
            }

            NinePatchNode resizeNode = node.FindById<NinePatchNode>("resize");

            int borders = topWidthNode.BoundingRect.Height + bottomWidthNode.BoundingRect.Height;
            int width = resizeNode.SpriteRenderer.Size.Width;
            int panelHeight = (screenHeight - borders);
            // How much the nine-patch grows. For example, screenHeight=800 and borders=120 give
            // 680, which adds 80 to a height of 600.
            float addition = panelHeight - resizeNode.SpriteRenderer.Size.Height;
            resizeNode.SpriteRenderer.Size = new Size(width, panelHeight);


            MaskModelNode massNode = node.FindById<MaskModelNode>("scaling_mask");
            // The mask grows by the same amount. Size 200 at scale 1.5 shows 300; adding 80 gives
            // scale 1.9.
            float height = massNode.MaskModel.Size.Height * massNode.MaskModel.Scale.Y + addition;
            massNode.MaskModel.Scale = new Vector2D(massNode.MaskModel.Scale.X, height/ massNode.MaskModel.Size.Height);

            float resultMaskHeight = massNode.MaskModel.Size.Height * massNode.MaskModel.Scale.Y;



            return new Size(width, (int) resultMaskHeight);

        }

        /// <summary>
        ///     Moves node to the top of 2 parental groups. (Needed for node advertisement-groups when they affect nodes with smaller depth)
        /// </summary>
        /// <param name="node">Node to move</param>
        public static void RaiseTop(this Node node)
        {
            BaseNode advGroup = node.Parent;
            // Detaches the node first; it is then added to the grandparent in place of its former
            // group.
            advGroup.RemoveChild(node);
            BaseNode newGroup = advGroup.Parent;
            newGroup.RemoveChild(advGroup, ComponentRemoveMode.Remove); //Remove only, not to break advGroup
            newGroup.AddChild(node);
        }

        /// <summary>
        ///     Finds the given count of nodes within provided source whose Ids follow the pattern.
        /// </summary>
        /// <typeparam name="T">Type of node to find.</typeparam>
        /// <param name="source">Source from where to find.</param>
        /// <param name="pattern">Pattern of node Id; item should be in {0} format.</param>
        /// <param name="count">Count of nodes to find.</param>
        public static T[] FindByPattern<T>(this Node source, string pattern, int count) where T : Node
        {
            // A count of zero yields an empty array. Ids use 0 to count-1, so "item_{0}" with 3
            // gives item_0, item_1 and item_2.
            T[] nodes = new T[count];
            for (int i = 0; i < count; i++)
            {
                nodes[i] = source.FindById<T>(string.Format(pattern, i));
            }
            return nodes;
        }
    }
}
