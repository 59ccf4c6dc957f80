/*
 * Wraps one onboarding overlay node, created by the factory for a numeric id, and forwards update
 * and draw calls to it. Create must run before any other member. FilterEvent decides whether a
 * touch is blocked. A touch inside the overlay's mask rectangle passes through (false), and any
 * other touch is blocked (true). When the node has no mask, nothing is blocked.
 */
using System.Linq;

using Pulse;
using Pulse.Assets;
using Pulse.Components;
using Pulse.Graphics.Batching;
using Pulse.Input;
using Pulse.Math;
using Pulse.Scene;
using Pulse.UI;

using BelviRen.Common;
using BelviRen.Menu;
using BelviRen.Utils;

namespace BelviRen.Lobby
{
    public class OnBoarding
    {
        public enum Type
        {
            Race,
            Shop,
            CloseShop,
            RaceRivals,
            DailyChallenge,
            Challenge,
            NewCar,
            CollectRival,
            UpgradeWeapon
        }

        private Node _node;
        private MaskModelNode _mask;

        private int _id;

        public int Id
        {
            get { return _id; }
        }

        public Node Node
        {
            get { return _node; }
        }

        public void Create(MenuNodesFactory menuNodesFactory, int id)
        {
            _id = id;
            _node = menuNodesFactory.CreateOnBoardNode(id);
            // Takes the first MaskModelNode found; null when the node has none, which FilterEvent
            // treats as "filter nothing".
            _mask = _node.FindByType<MaskModelNode>().FirstOrDefault();
        }

        public void Destroy()
        {
            _node.Dispose();
        }

        public void Update(GameTime time)
        {
            _node.Update(time);
        }

        public void Draw(GameTime time, Batcher batcher)
        {
            _node.Draw(time, batcher);
        }

        public bool FilterEvent(Touch touch)
        {
            if(_mask == null)
            {
                return false;
            }

            bool intersect = false;
            Matrix2D mat = _mask.MaskModel.WorldTransform;
            Rectangle rect = new Rectangle(0, 0, _mask.MaskModel.Size.Width, _mask.MaskModel.Size.Height);
            // A zero determinant means the transform cannot be inverted; intersect then stays
            // false and the touch is blocked.
            if (mat.Determinant() != 0f)
            {
                // The touch is moved into the mask's local space by subtracting its world
                // position, applying the inverse transform and adding the origin. Example:
                // identity transform, world position (100,50), origin (0,0), size 40x20; a touch
                // at (110,60) maps to (10,10), which is inside, so FilterEvent returns false.
                Vector2D transformPoint = new Vector2D(touch.Location.X, touch.Location.Y);
                transformPoint = Vector2D.Subtract(transformPoint, _mask.MaskModel.WorldPosition);

                Matrix2D.Invert(ref mat, out mat);
                Matrix2D.Multiply(ref mat, ref transformPoint, out transformPoint);
                transformPoint = Vector2D.Add(_mask.MaskModel.Origin, transformPoint);

                // The int casts truncate toward zero, so points within one unit of an edge are
                // rounded inward.
                intersect = rect.Contains((int)transformPoint.X, (int)transformPoint.Y);
            }

            if(intersect)
            {
                return false;
            }
            return true;
        }
    }
}
