/*
 * Table model for the car list: one row, with one column per CarShopModel. Data returns the model
 * at the requested column. UpdateModel notifies the table that a single car's cell changed, so
 * only that view refreshes.
 */
namespace BelviRen.Lobby.Shop.Cars
{
    using System.Collections.Generic;

    using Common.MVC;
    using Pulse.MVC;

    internal class CarsScrollModel : AbstractTableModel, IUpdatableScrollModel
    {
        #region Private Fields

        /// <summary>
        /// Null until SetData is called, in which case ColumnsCount reports 0.
        /// </summary>
        private List<CarShopModel> _models;

        #endregion

        #region Constructors and Destructors

        public CarsScrollModel()
        {
        }

        #endregion

        #region Public Properties

        public override int RowsCount
        {
            get
            {
                return 1;
            }
        }

        public override int ColumnsCount
        {
            get
            {
                return _models != null ? _models.Count : 0;
            }
        }

        public List<CarShopModel> Models
        {
            get
            {
                return _models;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// A column past the end returns null instead of throwing.
        /// </summary>
        public override object Data(Index index)
        {
            int col = index.Column;

            return col < Models.Count ? Models[col] : null;
        }

        public Index GetIndex(int i)
        {
            return new Index(this, i, 0);
        }

        /// <summary>
        /// Stores the given list itself, so later changes to that list show through Models and
        /// ColumnsCount.
        /// </summary>
        public void SetData(List<CarShopModel> models)
        {
            _models = models;
        }

        /// <summary>
        /// Matches by reference and raises OnDataChanged for the first match only. A model not in
        /// the list causes no notification.
        /// </summary>
        public void UpdateModel(CarShopModel model)
        {
            for (var index = 0; index < Models.Count; index++)
            {
                if (Models[index] == model)
                {
                    OnDataChanged(GetIndex(index), GetIndex(index));
                    break;
                }
            }
        }

        /// <summary>
        /// Throws InvalidOperationException for any model that is not a CarShopModel, including
        /// null.
        /// </summary>
        public void UpdateModel(ModelBase model)
        {
            if (!(model is CarShopModel))
            {
                throw new System.InvalidOperationException("Wrong newInstance type");
            }

            UpdateModel((CarShopModel)model);
        }

        #endregion
    }
}
