/*
 * Exposes the scrolling gas station's booster models as a single-column table. There is one row
 * per model, zero rows before SetData, and a row-change notification when a model is updated.
 */
using System.Collections.Generic;
using Pulse.MVC;
using Pulse.Scene;
using BelviRen.Common.MVC;

namespace BelviRen.Play.Hud.GasStation
{
	public class GasStationScrollModel : AbstractTableModel, IUpdatableScrollModel
	{
		private List<GasStationModel> _models;
		public bool Dirty;

		public override object Data(Index index)
		{
			var i = index.Row;
			// Rows past the end yield null.
			return i < Models.Count ? Models[i] : null;
		}

		public override int RowsCount
		{
			get
			{
				return _models != null ? _models.Count : 0;
			}
		}

		public override int ColumnsCount
		{
			get
			{
				return 1;
			}
		}

		public List<GasStationModel> Models
		{
			get
			{
				return _models;
			}
		}

		public Index GetIndex(int i)
		{
			return new Index(this, i, 0);
		}

		public void SetData(List<GasStationModel> models)
		{
			_models = models;
		}

		/// <summary>
		/// Matches by reference and notifies only that row; a model not in the list changes
		/// nothing.
		/// </summary>
		public void UpdateModel(GasStationModel model)
		{
			for (int i = 0; i < Models.Count; i++)
			{
				if (Models[i] == model)
				{
					OnDataChanged(GetIndex(i), GetIndex(i), 0);
					break;
				}
			}
		}

		public void UpdateModel(ModelBase model)
		{
			GasStationModel m = model as GasStationModel;
			// Any other model type throws.
			if (m == null) throw new System.InvalidOperationException("Wrong newInstance type");
			UpdateModel(m);
		}
	}
}
