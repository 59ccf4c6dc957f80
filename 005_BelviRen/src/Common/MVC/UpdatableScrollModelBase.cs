/*
 * Table model over a list of models; subclasses translate between table indexes and list
 * positions. UpdateModel replaces the first entry with the same Id, calls OnModelUpdating with the
 * new and old instances before the swap, and signals a change for that single index. An Id with no
 * match changes nothing.
 */
using System.Collections.Generic;
using Pulse.MVC;

namespace BelviRen.Common.MVC {
	public abstract class UpdatableScrollModelBase<TModel> : AbstractTableModel, IUpdatableScrollModel
		where TModel : ModelBase {
		public IList<TModel> Models {
			get { return _models; }
		}

		public override object Data(Index index) {
			int i = GetModelIndex(index);
			return i < Models.Count ? Models[i] : null;
		}

		public void UpdateModel(TModel model) {
			for (var i = 0; i < Models.Count; i++) {
				if (Models[i].Id == model.Id) {
					OnModelUpdating(model, Models[i]);
					Models[i] = model;
					OnDataChanged(GetIndex(i), GetIndex(i), 0);
					break;
				}
			}
		}

		protected virtual void OnModelUpdating(TModel newInstance, TModel oldInstance) {
		}

		/// <summary>
		/// Throws InvalidOperationException when the model is not a TModel.
		/// </summary>
		public void UpdateModel(ModelBase model) {
			if (!(model is TModel)) {
				throw new System.InvalidOperationException("Wrong newInstance type");
			}
			UpdateModel((TModel) model);
		}

		public abstract int GetModelIndex(Index index);
		public abstract Index GetIndex(int i);

		protected Index GetIndex(TModel model) {
			for (var i = 0; i < Models.Count; i++) {
				if (Models[i].Id == model.Id) {
					return GetIndex(i);
				}
			}

			// Returns a default Index when no model has that Id.
			return new Index();
		}

		private readonly IList<TModel> _models;

		protected UpdatableScrollModelBase(IList<TModel> models) {
			_models = models;
		}
	}
}
