/*
 * Table model over friends: one column, one row per friend, keeping the given list itself rather
 * than a copy. It raises data-change events for one row or for all rows, and answers selection
 * queries that the popup uses to drive its buttons.
 */
using System;
using Pulse;
using System.Collections.Generic;
using System.Linq;
using Pulse.MVC;
using BelviRen.Common.MVC;

namespace BelviRen.Lobby.InviteFriends
{
    internal class InviteFriendsScrollModel : AbstractTableModel, IUpdatableScrollModel
    {
        private readonly List<InviteFriendModel> _models;

        public InviteFriendsScrollModel(List<InviteFriendModel> models)
        {
            _models = models;
        }

        /// <summary>
        /// A row at or past the end yields null instead of throwing.
        /// </summary>
        public override object Data(Index index)
        {
            var len = index.Row;
            if (len < Models.Count)
                return Models[len];
            return null;
        }
        
        public override int RowsCount
        {
            get { return Models.Count; }
        }
        
        public override int ColumnsCount
        {
            get { return 1; }
        }
        
        public IList<InviteFriendModel> Models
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
        
        /// <summary>
        /// Finds the row by reference and signals a change for that row only; an unknown model
        /// changes nothing.
        /// </summary>
        public void UpdateModel(InviteFriendModel model)
        {
            for (int i = 0; i < Models.Count; i++)
            {
                if (Models[i] == model)
                {
                    OnDataChanged(GetIndex(i), GetIndex(i));
                    break;
                }
            }
        }

        #region "Generic updates
        /// <summary>
        /// Entry point for generic updates; any other model type throws InvalidOperationException.
        /// </summary>
        public void UpdateModel(ModelBase model)
        {
            if (!(model is InviteFriendModel))
                throw new InvalidOperationException("Wrong newInstance type");

            UpdateModel((InviteFriendModel)model);
        }

        #endregion
        
        /// <summary>
        /// Sets every flag, then signals one change from the first row to the last, which is row -1
        /// for an empty list.
        /// </summary>
        public void SelectAll(bool select)
        {
            foreach (var m in Models)
            {
                m.Selected = select;
            }
            OnDataChanged(new Index(this, 0, 0), new Index(this, RowsCount - 1, ColumnsCount - 1));
        }

        public int SelectedModelsCount
        {
            get { return Models.Count(model => model.Selected); }
        }

        /// <summary>
        /// Both checks return false for an empty list.
        /// </summary>
        public bool AreAllModelsSelected()
        {
            return (Models.Count > 0 && Models.All(model => model.Selected));
        }
        public bool AreAnyModelsSelected()
        {
            return (Models.Count > 0 && Models.Any(model => model.Selected));
        }
    }
}
