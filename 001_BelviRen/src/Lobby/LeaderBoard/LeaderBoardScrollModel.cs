/*
 * Exposes a list of leaderboard models as a one-column table for the scroll view. When a model
 * changes, it signals a redraw of that single row.
 */
using System;
using System.Collections.Generic;
using Pulse.MVC;
using BelviRen.Common.MVC;
using BelviRen.Common.UserStatistics.Local.MVC;

namespace BelviRen.Lobby.LeaderBoard
{
    class LeaderBoardScrollModel : AbstractTableModel, IUpdatableScrollModel
    {
        private List<LeaderBoardModel> _models;

        public override Object Data(Index index)
        {
            var i = index.Row;
            // Rows past the end of the list yield null rather than throwing.
            if (i >= Models.Count)
            {
                return null;
            }
            return Models[i];
        }

        public override Int32 RowsCount
        {
            // Before SetData the list is null and the table reports zero rows.
            get { return _models == null ? 0 : _models.Count; }
        }

        public override Int32 ColumnsCount
        {
            get { return 1; }
        }

        public List<LeaderBoardModel> Models
        {
            get { return _models; }
        }

        public Index GetIndex(Int32 i)
        {
            return new Index(this, i);
        }

        public void SetData(List<LeaderBoardModel> models)
        {
            _models = models;
        }

        public void UpdateModel(LeaderBoardModel model)
        {
            // Matches by reference and signals only the first matching row as both start and end
            // of the change. A model not in the list raises nothing.
            for (var i = 0; i < Models.Count; i++)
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
            // Only LeaderBoardModel instances are accepted through the general interface; any
            // other type throws.
            if (!(model is LeaderBoardModel))
            {
                throw new InvalidOperationException("Wrong newInstance type");
            }
            UpdateModel((LeaderBoardModel) model);
        }
    }
}
