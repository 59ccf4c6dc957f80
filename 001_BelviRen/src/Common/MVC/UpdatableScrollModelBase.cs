/*
 * Table model over a list of ModelBase items that lets single items be replaced by Id. Subclasses
 * supply the mapping between table indexes and list positions. UpdateModel finds the matching
 * position, calls the OnModelUpdating hook, stores the new instance and raises a data change for
 * just that row.
 */
using System.Collections.Generic;
using Pulse.MVC;

namespace BelviRen.Common.MVC
{
    public abstract class UpdatableScrollModelBase<TModel> : AbstractTableModel, IUpdatableScrollModel where TModel : ModelBase
    {
        private readonly IList<TModel> _models;

        protected UpdatableScrollModelBase(IList<TModel> models)
        {
            // The given list is kept, not copied, so the caller and UpdateModel see each other's
            // changes.
            _models = models;
        }

        public IList<TModel> Models
        {
            get { return _models; }
        }

        public override object Data(Index index)
        {
            int modelIndex = GetModelIndex(index);
            // Positions past the end give null rather than throwing, since TModel is a reference
            // type.
            return modelIndex < Models.Count ? Models[modelIndex] : default(TModel);
        }

        public void UpdateModel(TModel model)
        {
            for (int i = 0; i < Models.Count; i++)
            {
                var curModel = Models[i];
                // Only the first model with the same Id is replaced; with no match the list is
                // unchanged and nothing is raised.
                if (curModel.Id == model.Id)
                {
                    OnModelUpdating(model, Models[i]);
                    Models[i] = model;
                    OnDataChanged(GetIndex(i), GetIndex(i), 0);
                    return;
                }
            }
        }

        protected virtual void OnModelUpdating(TModel newInstance, TModel oldInstance)
        {
        }

        public void UpdateModel(ModelBase model)
        {
            if (!(model is TModel))
            {
                // A null model also fails the is check and throws.
                throw new System.InvalidOperationException("Wrong newInstance type");
            }

            UpdateModel(((TModel)model));
        }

        public abstract int GetModelIndex(Index index);
        public abstract Index GetIndex(int i);

        protected Index GetIndex(TModel model)
        {
            for (int i = 0; i < Models.Count; i++)
            {
                var curModel = Models[i];
                if (curModel.Id == model.Id)
                    return GetIndex(i);
            }
            // A default Index is returned when no model has the Id.
            return new Index();
        }
    }
}
