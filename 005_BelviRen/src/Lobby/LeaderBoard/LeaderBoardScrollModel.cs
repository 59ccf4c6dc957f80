/*
 * Exposes a list of LeaderBoardModel as a one-column table. SetData swaps the list reference
 * without raising any change notification, while UpdateModel finds a model in the list and signals
 * a change for just its row.
 */
using System.Collections.Generic;
using Pulse.Utils;
using Pulse.MVC;
using BelviRen.Common.MVC;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Lobby.LeaderBoard
{
	internal class LeaderBoardScrollModel : AbstractTableModel, IUpdatableScrollModel
	{
		private List<LeaderBoardModel> _models;

		public LeaderBoardScrollModel() 
		{
		}
		
		public override object Data(Index index)
		{
			var row = index.Row;
			// A row past the end yields null, and Models must already be set, because a null list
			// throws here.
			return row < Models.Count ? Models[row] : null;
		}
		
		/// <summary>
		/// With no list set, the table reports zero rows.
		/// </summary>
		public override int RowsCount {get {if (_models == null) {return 0;}; return _models.Count;}}
		public override int ColumnsCount {get {return 1;}}
		public List<LeaderBoardModel> Models {get {return _models;}}
		
		public Index GetIndex(int i)
		{
			return new Index(this, i, 0);
		}

		public void SetData(List<LeaderBoardModel> models)
		{
			_models = models;
		}

		public void UpdateModel(LeaderBoardModel model)
		{
			for (int i = 0; i < Models.Count; i++)
			{
				// Matching is by reference and stops at the first hit; a model not in the list
				// raises no notification.
				if (Models[i] == model)
				{
					OnDataChanged(GetIndex(i), GetIndex(i), 0);
					break;
				}
			}
		}

		public void UpdateModel(ModelBase model)
		{
			// Any other model type throws instead of being ignored.
			if (!(model is LeaderBoardModel)) throw new System.InvalidOperationException("Wrong newInstance type");
			UpdateModel((LeaderBoardModel)model);
		}
	}
}
