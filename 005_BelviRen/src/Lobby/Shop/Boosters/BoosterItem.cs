/*
 * Specialises the shop item for boosters and feeds a list of them to a scroll table. The view adds
 * the booster scene as its child and registers itself as its single view. It sets per-id booster
 * and text states before the base fills in price, progress and buttons. The table model serves
 * rows from a list it stores and signals a single changed row on update.
 */
using Pulse;
using Pulse.MVC;
using Pulse.Scene;
using System.Collections.Generic;
using BelviRen.Common.CachedTable;
using BelviRen.Common.MVC;
using Pulse.Events;
using BelviRen.Common.Lobby.Shop;

namespace BelviRen.Lobby.Shop.Boosters
{
	public class BoosterItemModel : BaseShopItemModel
	{
		public BoosterItemModel(string id) : base(id)
		{

		}
	}

	public class BoosterItemView : BaseShopItemView
	{
		private Node _boosterStateMachineHolder;
		private Node _textStateMachineHolder;

		public BoosterItemView(Node boosterScene) : base(boosterScene)
		{
			_root = boosterScene;

			_boosterStateMachineHolder = boosterScene.FindById<Node>("boostersStates");
			_textStateMachineHolder = boosterScene.FindById<Node>("textStates");
			_views[0] = this;
			AddChild(_root);
		}

		public override void SetData(IconModelBase model)
		{
			_model = model as BoosterItemModel;

			if (_model!=null)
			{
				_boosterStateMachineHolder.StateMachine.SendEvent(new ParamEvent<string>(_model.Id));
				_textStateMachineHolder.StateMachine.SendEvent(new ParamEvent<string>(_model.Id));

                // For DoubleCoins the progress bar is hidden and buying is blocked once
                // ProgressValue exceeds 1; this runs before base.SetData, which reads BuyDisable.
                if (_model.Id == "DoubleCoins")
                {
                    _progress.Visible = false;
                    _model.BuyDisable = _model.ProgressValue > 1;
                }

                base.SetData(_model);
			}
		}
	}

	class BoostersScrollBinding:StaticDataViewBinding<BoosterItemModel, BoosterItemView>
	{
		public BoostersScrollBinding(IChildViewCreator<BoosterItemView> childProvider)
			: base(childProvider)
		{
		}
	}

	class BoostersScrollModel : AbstractTableModel, IUpdatableScrollModel
	{
		List<BoosterItemModel> _models;

		public BoostersScrollModel()
		{
		}
        
		public override object Data(Index index)
		{
			var row = index.Row;
			// Rows past the end of the list yield null.
			return row < Models.Count ? Models[row] : null;
		}
        
		#region IUpdatableScrollModel implementation
		
		public override int RowsCount
		{
			get { return _models != null ? _models.Count : 0; }
		}

		public override int ColumnsCount
		{
			get { return 1; }
		}

		public List<BoosterItemModel> Models { get { return _models; } }

		public Index GetIndex(int i)
		{
			return new Index(this, i, 0);
		}

		public void SetData(List<BoosterItemModel> models)
		{
			_models = models;
		}

		public void UpdateModel(BoosterItemModel model)
		{
			// Matches by reference and raises a change for that one row; a model not in the list
			// changes nothing.
			for (int i = 0; i < Models.Count; i++)
			{
				if (Models[i] == model)
				{
					OnDataChanged(GetIndex(i), GetIndex(i));
					break;
				}
			}
		}

		public void UpdateModel(ModelBase model)
		{
			if (!(model is BoosterItemModel))
			{
				throw new System.InvalidOperationException("Wrong newInstance type");
			}
			UpdateModel((BoosterItemModel)model);
		}

		#endregion
	}
}
