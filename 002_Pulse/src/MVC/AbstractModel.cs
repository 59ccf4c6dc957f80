using System;

namespace Pulse.MVC
{
    /// <summary>
    /// Data laid out in rows and columns for a view. DataChanged tells views to rebind the cells
    /// from its first to its second index for a role; the row and column events carry the first
    /// row or column and the count.
    /// </summary>
    public abstract class AbstractModel
    {
        public event Action<Pulse.MVC.Index, Pulse.MVC.Index, int> DataChanged;
        public event Action<int, int> RowsInserted;
        public event Action<int, int> RowsRemoved;
        public event Action<int, int> ColumnsInserted;
        public event Action<int, int> ColumnsRemoved;

        public abstract int RowsCount { get; }

        public abstract int ColumnsCount { get; }

        public abstract object Data(Pulse.MVC.Index index);

        public Pulse.MVC.Index Index(int row, int column)
        {
            return new Pulse.MVC.Index(this, row, column);
        }

        /// <summary>
        /// Every cell's data changed: the views show the model anew.
        /// </summary>
        public void Invalidate()
        {
            if (RowsCount > 0 && ColumnsCount > 0)
                OnDataChanged(Index(0, 0), Index(RowsCount - 1, ColumnsCount - 1));
        }

        /// <summary>
        /// The type of the data at index, which picks the kind of view; null for no data.
        /// </summary>
        public virtual Type TypeRole(Pulse.MVC.Index index)
        {
            object data = Data(index);
            return data != null ? data.GetType() : null;
        }

        /// <summary>
        /// The draw order of the item at index; 0 unless a model orders its items.
        /// </summary>
        public virtual int OrderRole(Pulse.MVC.Index index)
        {
            return 0;
        }

        /// <summary>
        /// The data of the cells from topLeft to bottomRight changed (for the given role).
        /// </summary>
        protected void OnDataChanged(Pulse.MVC.Index topLeft, Pulse.MVC.Index bottomRight, int role = 0)
        {
            if (DataChanged != null)
                DataChanged(topLeft, bottomRight, role);
        }

        protected void OnRowsInserted(int first, int count)
        {
            if (RowsInserted != null)
                RowsInserted(first, count);
        }

        protected void OnRowsRemoved(int first, int count)
        {
            if (RowsRemoved != null)
                RowsRemoved(first, count);
        }

        protected void OnColumnsInserted(int first, int count)
        {
            if (ColumnsInserted != null)
                ColumnsInserted(first, count);
        }

        protected void OnColumnsRemoved(int first, int count)
        {
            if (ColumnsRemoved != null)
                ColumnsRemoved(first, count);
        }
    }

    /// <summary>
    /// A model shown as a table of rows and columns.
    /// </summary>
    public abstract class AbstractTableModel : AbstractModel
    {
    }
}
