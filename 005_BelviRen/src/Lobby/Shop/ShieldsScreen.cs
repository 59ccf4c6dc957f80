/*
 * Filters shop touch gestures and supplies the model, view and table model for shield items.
 * ScrollPredictionHandler drops long touches and short moves, and turns longer moves into moves
 * locked to one axis. ShieldItemView shows a ShieldItemModel through a progress bar and a state
 * that are both keyed by the item id joined with the car id. ShieldsScrollModel exposes a list of
 * shield models as a one-column table that reports changes per row.
 */
using System.Collections.Generic;
using Autofac;
using BelviRen.Common;
using BelviRen.Common.CachedTable;
using BelviRen.Common.Lobby;
using BelviRen.Common.Lobby.Shop;
using BelviRen.Common.MVC;
using BelviRen.Lobby.Shop.Shields;

namespace BelviRen.Lobby.Shop
{
    class ScrollPredictionHandler
    {
        Pulse.Events.AbstractTouchEvent _beginTouch;
        /// <summary>
        /// Minimum drag distance before a move is passed on. The constructor replaces it with 10
        /// percent of the screen width, e.g. 72 for a width of 720.
        /// </summary>
        int _threshold = 50;
        public ScrollPredictionHandler(Pulse.Size screenSize)
        {
            _threshold = (int)(screenSize.Width * 0.1f);
        }

        /// <summary>
        /// Returns null to drop an event, returns touches and ups unchanged, and replaces a move
        /// with an axis-locked MoveEvent. With a threshold of 72, a move from (100, 500) to (110,
        /// 380) is 120 vertically, so the result runs from (100, 500) to (100, 452). The first 72
        /// units are removed and the x drift is discarded.
        /// </summary>
        public Pulse.Events.AbstractTouchEvent Handle(Pulse.Events.AbstractTouchEvent e)
        {
            Pulse.Events.AbstractTouchEvent result = e;
            Pulse.Events.TouchEvent touch = e as Pulse.Events.TouchEvent;
            Pulse.Events.UpEvent up = e as Pulse.Events.UpEvent;
            Pulse.Events.MoveEvent move = e as Pulse.Events.MoveEvent;
            Pulse.Events.LongTouchEvent lt = e as Pulse.Events.LongTouchEvent;
            if (lt != null)
                return null;
            if (touch != null)
                _beginTouch = touch;

            if (up != null)
                _beginTouch = null;
            if (move != null)
            {
                // Distances compare absolute coordinates of the event's Touch and MoveTouch; the
                // vertical branch wins ties.
                int pXt = System.Math.Abs(move.MoveTouch.Location.X) - System.Math.Abs(move.Touch.Location.X);
                int pYt = System.Math.Abs(move.MoveTouch.Location.Y) - System.Math.Abs(move.Touch.Location.Y);
                int x = move.MoveTouch.Location.X;
                int y = move.MoveTouch.Location.Y;
                Pulse.Point dir = DetectDirection(move.Touch.Location, move.MoveTouch.Location);
                int dX = 0;
                int dY = 0;
                if (System.Math.Abs(pYt) > _threshold && System.Math.Abs(pYt) >= System.Math.Abs(pXt))
                {
                    dY = _threshold * dir.Y;
                    y = move.MoveTouch.Location.Y - dY;
                    x = move.Touch.Location.X;
                }
                else if (System.Math.Abs(pXt) > _threshold)
                {
                    dX = _threshold * dir.X;
                    x = move.MoveTouch.Location.X - dX;
                    y = move.Touch.Location.Y;
                }
                else
                {
                    // Moves within the threshold on both axes are swallowed.
                    return null;
                }
                var beginTouch = new Pulse.Point(move.Touch.Location.X, move.Touch.Location.Y);
                var endTouch = new Pulse.Point(x, y);
                Pulse.Input.Touch t0 = new Pulse.Input.Touch(beginTouch, move.Touch.Time);
                Pulse.Input.Touch t1 = new Pulse.Input.Touch(endTouch, move.MoveTouch.Time);
                result = new Pulse.Events.MoveEvent(t0, t1);
            }
            return result;
        }

        /// <summary>
        /// Unit step along the axis with the larger change; ties go vertical, and no movement at
        /// all gives (0, -1).
        /// </summary>
        Pulse.Point DetectDirection(Pulse.Point begin, Pulse.Point end)
        {
            Pulse.Point res = new Pulse.Point(1,1);
            int pX = end.X - begin.X;
            int pY = end.Y - begin.Y;
            if (System.Math.Abs(pX) > System.Math.Abs(pY))
            {
                int x = pX > 0 ? 1 : -1;
                res = new Pulse.Point(x, 0);
            }
            else
            {
                int y = pY > 0 ? 1 : -1;
                res = new Pulse.Point(0, y);
            }
            return res;
        }
    }
}

namespace BelviRen.Lobby.Shop.Shields
{
    public class ShieldItemModel : BaseShopItemModel
    {
        readonly int _carId;
        readonly string _nameWeapon;

        public ShieldItemModel(string id, string nameWeapon, int carId) : base(id)
        {
            _nameWeapon = nameWeapon;
            _carId = carId;
        }

        public string NameWeapon
        {
            get { return _nameWeapon; }
        }

        public int CarId
        {
            get { return _carId; }
        }
    }
}

namespace BelviRen.Lobby.Shop.Shields
{
    public class ShieldItemView : BaseShopItemView
    {
        Pulse.Scene.Node _shieldsStateMachineHolder;
        Pulse.Scene.ProgressBarNode _pbar;
        int _carId;

        public ShieldItemView(Pulse.Scene.Node shieldScene, int carId) : base(shieldScene)
        {
            _root = shieldScene;
            _views[0] = this;
            _shieldsStateMachineHolder = _root.FindById<Pulse.Scene.Node>("shields");
            _carId = carId;
            AddChild(_root);
        }

        /// <summary>
        /// _model is assigned before the type check, so a model of another type leaves it null and
        /// changes nothing else.
        /// </summary>
        public override void SetData(IconModelBase model)
        {
            _model = model as ShieldItemModel;
            if (model is ShieldItemModel)
            {
                base.SetData(model);
                // The bar id and the state event share one key: the item id with the car id
                // appended as text, e.g. "a" and 3 give "a3".
                _pbar = _shieldsStateMachineHolder.FindById<Pulse.Scene.ProgressBarNode>(_model.Id+_carId);
                _shieldsStateMachineHolder.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>(_model.Id + _carId));

                if (_pbar != null)
                {
                    // Value and maximum are both shifted up by one to fit the minimum of 1, so
                    // progress 0 of 3 shows as 1 of 4.
                    _pbar.Numeric.SetValues(1, _model.ProgressValue + 1, _model.ProgressMaxValue + 1);
                }
            }
        }
    }

    class ShieldsScrollBinding : StaticDataViewBinding<ShieldItemModel, ShieldItemView>
    {
        public ShieldsScrollBinding(IChildViewCreator<ShieldItemView> childProvider) : base(childProvider)
        {
        }
    }

    class ShieldsScrollModel : Pulse.MVC.AbstractTableModel, IUpdatableScrollModel
    {
        List<ShieldItemModel> _models;

        public ShieldsScrollModel()
        {
        }

        /// <summary>
        /// Only the row is used; rows past the end of the list give null.
        /// </summary>
        public override object Data(Pulse.MVC.Index index)
        {
            var row = index.Row;
            return row < Models.Count ? Models[row] : null;
        }

        public override int RowsCount
        {
            // Stays 0 until SetData supplies a list.
            get { return _models != null ? _models.Count : 0; }
        }

        public override int ColumnsCount
        {
            get { return 1; }
        }

        public List<ShieldItemModel> Models
        {
            get { return _models; }
        }

        public Pulse.MVC.Index GetIndex(int i)
        {
            return new Pulse.MVC.Index(this, i, 0);
        }

        public void SetData(List<ShieldItemModel> models)
        {
            _models = models;
        }

        /// <summary>
        /// Finds the model by reference and raises a change for that single row; a model not in the
        /// list raises nothing.
        /// </summary>
        public void UpdateModel(ShieldItemModel model)
        {
            for (int i = 0; i < Models.Count; ++i)
            {
                if (Models[i] == model)
                {
                    OnDataChanged(GetIndex(i), GetIndex(i), 0);
                    break;
                }
            }
        }

        /// <summary>
        /// Overload for the shared interface; any other model type throws
        /// InvalidOperationException.
        /// </summary>
        public void UpdateModel(ModelBase model)
        {
            if (!(model is ShieldItemModel))
                throw new System.InvalidOperationException("Wrong newInstance type");

            UpdateModel((ShieldItemModel)model);
        }
    }
}
