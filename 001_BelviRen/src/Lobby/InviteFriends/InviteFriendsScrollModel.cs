/*
 * Exposes a friend list as a single-column table model for the scroll view and raises data-changed
 * notifications when one row changes or when all selections change.
 */
using System.Linq;
using System.Collections.Generic;
using Pulse.MVC;
using BelviRen.Common.MVC;
using Index = Pulse.MVC.Index;

namespace BelviRen.Lobby.InviteFriends
{
	class InviteFriendsScrollModel : AbstractTableModel, IUpdatableScrollModel
	{
		private readonly List<InviteFriendModel> _models;

		public InviteFriendsScrollModel(List<InviteFriendModel> models)
		{
			// Keeps the caller's list by reference, so later changes to that list show in this
			// model.
			_models = models;
		}

		/// <summary>
		/// Rows past the end of the list return null instead of throwing.
		/// </summary>
		public override object Data(Index index)
		{
			int row = index.Row;
			if (row >= Models.Count())
				return null;
			var model = Models[row];
			return model;
		}

		public override int RowsCount
		{
			get { return Models.Count(); }
		}

		public override int ColumnsCount
		{
			get { return 1; }
		}

		public IList<InviteFriendModel> Models
		{
			get { return _models; }
		}

		public Index GetIndex(int i)
		{
			return new Index(this, i, 0);
		}

		/// <summary>
		/// Finds the row by reference and notifies only that row; a model that is not in the list
		/// raises nothing.
		/// </summary>
		public void UpdateModel(InviteFriendModel model)
		{
			for(int i = 0; i <Models.Count(); i++)
			{
				if (Models[i] == model)
				{
					OnDataChanged(GetIndex(i), GetIndex(i), 0);
					break;
				}
			}
		}
		/// <summary>
		/// Throws InvalidOperationException for any model that is not an InviteFriendModel.
		/// </summary>
		public void UpdateModel(ModelBase model)
		{
			if (!(model is InviteFriendModel))
			{
				throw new System.InvalidOperationException("Wrong newInstance type");
			}
			UpdateModel((InviteFriendModel)model);
		}

		/// <summary>
		/// Sets every flag, then reports one change spanning row 0 through the last row.
		/// </summary>
		public void SelectAll(bool select)
		{
			foreach (var m in Models)
			{
				m.Selected = select;
			}
			OnDataChanged(new Index(this, 0, 0), new Index(this, RowsCount - 1, ColumnsCount - 1), 0);
		}

		public bool AreAllModelsSelected()
		{
			// The count check makes an empty list report false, since All alone returns true for
			// an empty sequence.
			return Models.Count() > 0 && Models.All(model => model.Selected);
		}

		public bool AreAnyModelsSelected()
		{
			return Models.Count() != 0 && Models.Any(model => model.Selected);;
		}
	}
}
