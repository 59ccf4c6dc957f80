/*
 * Holds one onboarding overlay node, built from an id by the menu factory, passes update and draw
 * calls to it, and decides which touches the overlay blocks. FilterEvent maps a touch into the
 * local space of the first mask model in the node. It returns true, meaning filtered, when the
 * touch lands outside the mask rectangle, and false when there is no mask. Create must run before
 * Destroy, Update, Draw or FilterEvent, since they use the node or mask it sets.
 */
using System.Linq;
using Pulse;
using Pulse.Components;
using Pulse.Graphics.Batching;
using Pulse.Input;
using Pulse.Scene;
using BelviRen.Menu;

namespace BelviRen.Lobby
{
    public class OnBoarding
    {
        public int Id
        {
            get { return _id; }
        }
        public Node Node
        {
            get { return _node; }
        }

        private Node _node;
        private MaskModelNode _mask;
        private int _id;

        public OnBoarding() { }

        public void Create(MenuNodesFactory menuNodesFactory, int id)
        {
            _id = id;
            _node = menuNodesFactory.CreateOnBoardNode(id);
            _mask = _node.FindByType<MaskModelNode>().FirstOrDefault();
        }

        public void Destroy()
        {
            _node.Dispose();
        }

        public void Update (GameTime time)
        {
            _node.Update(time);
        }

        public void Draw (GameTime time, Batcher batcher )
        {
            _node.Draw(time,batcher);
        }

        public bool FilterEvent (Touch touch)
        {
            if (_mask == null)
                return false;

            bool inside = false;
            Matrix2D wt = _mask.MaskModel.WorldTransform;
            Rectangle rect = new Rectangle(0,0,_mask.MaskModel.Size.Width,_mask.MaskModel.Size.Height);

            // A zero determinant means the transform cannot be inverted, so inside stays false and
            // the touch is filtered.
            if (wt.Determinant()!=0)
            {
                Vector2D point = new Vector2D(touch.Location.X,touch.Location.Y);
                Vector2D pos = _mask.MaskModel.WorldPosition;
                // Subtract the mask's world position, apply the inverse transform, then add the
                // origin to reach rectangle coordinates starting at 0,0. For example, with an
                // identity transform, position (100,50), origin (0,0) and a 20 by 20 mask, a touch
                // at (110,60) maps to (10,10) and is inside.
                Vector2D.Subtract(ref point,ref pos,out point);
                Matrix2D.Invert(ref wt,out wt);
                Matrix2D.Multiply(ref wt,ref point,out point);
                point = Vector2D.Add(_mask.MaskModel.Origin,point);
                // Coordinates are cut to int before the containment test.
                inside = rect.Contains((int)point.X,(int)point.Y);
            }

            if (!inside)
                return true;

            return false;
        }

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
            UpgradeWeapon,
            GasStation,
        }
    }
}
