/*
 * A scrollable grid view over an AbstractModel. It keeps row heights and column widths in two
 * Section objects and maps between content coordinates and cells. Sizes come from defaults,
 * explicit setters, binding size hints (UpdateSeries), and per-cell SetContentSize calls made
 * during a content update. Row and column insert and remove events from the model are mirrored
 * into the sections before the model-changed path re-measures. Geometry and content refreshes run
 * only after initialization, and touches are converted to cells by adding ContentOffset to the
 * touch point.
 */
using System;
using System.Collections.Generic;
using Pulse.MVC;
using Index = Pulse.MVC.Index;

namespace Pulse.Scene
{
    public class TableViewNode : AbstractScrollViewNode
    {
        public TableViewNode(Game game)
            : this(game, null)
        {
        }

        public TableViewNode(Game game, IDataViewBinding binding)
            : base(game, binding)
        {
            DefaultColumnResizeMode = ResizeMode.Content;
            DefaultRowResizeMode = ResizeMode.Content;
        }

        public override AbstractModel DataModel
        {
            get
            {
                return base.DataModel;
            }
            set
            {
                // Handlers come off the current Model before the base setter runs and go onto
                // whatever Model exists afterwards. Assigning the same model twice therefore still
                // leaves a single subscription.
                if (Model != null)
                {
                    Model.ColumnsInserted -= this.OnColumnsInserted;
                    Model.ColumnsRemoved -= this.OnColumnsRemoved;
                    Model.RowsInserted -= this.OnRowsInserted;
                    Model.RowsRemoved -= this.OnRowsRemoved;
                }
                base.DataModel = value;
                if (Model != null)
                {
                    Model.ColumnsInserted += this.OnColumnsInserted;
                    Model.ColumnsRemoved += this.OnColumnsRemoved;
                    Model.RowsInserted += this.OnRowsInserted;
                    Model.RowsRemoved += this.OnRowsRemoved;
                }
            }
        }

        protected override void OnInitialize()
        {
            // Sections are sized here, before base initialization, because OnBindingChanged and
            // OnModelChanged skip UpdateSeries until IsInitialized is true.
            UpdateSeries(DataModel, Binding);
            base.OnInitialize();
        }

        /// <summary>
        /// The cell's position is the section offset of its column and row, and its size is the
        /// stored width and height. The result is in content coordinates, not view coordinates.
        /// </summary>
        public RectangleF VisualRect(int column, int row)
        {
            return new RectangleF(_columnsInfo.Offset(column), _rowsInfo.Offset(row),
                _columnsInfo.GetSize(column), _rowsInfo.GetSize(row));
        }

        public override RectangleF VisualRect(Index index)
        {
            return VisualRect(index.Column, index.Row);
        }

        /// <summary>
        /// Starts at the cell under the viewport's top-left content point and lays cells out by
        /// adding up row heights and column widths. Example: if the first visible row starts at y
        /// 20, rows are 20 high and bottom is 80, rows begin at 20, 40 and 60, and at 80 the loop
        /// stops, so three rows are added.
        /// </summary>
        public override List<VisualIndex> VisibleIndexes()
        {
            List<VisualIndex> l = new List<VisualIndex>(50);
            int cc = DataModel.ColumnsCount;
            int rc = DataModel.RowsCount;
            int left = (int)ContentOffset.X;
            int top = (int)ContentOffset.Y;
            int w = BoundingRect.Width;
            int h = BoundingRect.Height;
            int right = left + w;
            int bottom = top + h;
            // Clamping keeps the start cell inside the model's ranges when the offset lies past
            // the last column or row.
            int topCol = MathHelper.Clamp(_columnsInfo.Element(left), 0, cc - 1);
            int topRow = MathHelper.Clamp(_rowsInfo.Element(top), 0, rc - 1);
            int miter = topRow;
            RectangleF o = VisualRect(topCol, topRow);
            for (float h1 = o.Y; h1 < bottom && miter < rc; miter++)
            {
                int citer = topCol;
                int h2 = _rowsInfo.GetSize(miter);
                // Each row restarts at the first visible column's x, so every row covers the same
                // columns.
                for (float w1 = o.X; w1 < right && citer < cc; citer++)
                {
                    int w2 = _columnsInfo.GetSize(citer);
                    Index index = DataModel.Index(miter, citer);
                    l.Add(new VisualIndex(index, new RectangleF(w1, h1, w2, h2)));
                    w1 += w2;
                }
                h1 += h2;
            }
            return l;
        }

        #region Section delegation

        public int DefaultColumnWidth
        {
            get { return _columnsInfo.DefaultSize; }
            set { _columnsInfo.DefaultSize = value; }
        }

        public int DefaultRowHeight
        {
            get { return _rowsInfo.DefaultSize; }
            set { _rowsInfo.DefaultSize = value; }
        }

        public ResizeMode DefaultColumnResizeMode
        {
            get { return _columnsInfo.DefaultResizeMode; }
            set { _columnsInfo.DefaultResizeMode = value; }
        }

        public ResizeMode DefaultRowResizeMode
        {
            get { return _rowsInfo.DefaultResizeMode; }
            set { _rowsInfo.DefaultResizeMode = value; }
        }

        public int ColumnWidth(int column)
        {
            return _columnsInfo.GetSize(column);
        }

        public int RowHeight(int row)
        {
            return _rowsInfo.GetSize(row);
        }

        /// <summary>
        /// Update does nothing before initialization, so sizes set earlier simply wait for the
        /// first layout.
        /// </summary>
        public void SetColumnWidth(int column, int width)
        {
            _columnsInfo.SetSize(column, width);
            Update();
        }

        public void SetRowHeight(int row, int height)
        {
            _rowsInfo.SetSize(row, height);
            Update();
        }

        public ResizeMode ColumnResizeMode(int column)
        {
            return _columnsInfo.GetResizeMode(column);
        }

        public ResizeMode RowResizeMode(int row)
        {
            return _rowsInfo.GetResizeMode(row);
        }

        public void SetColumnResizeMode(int column, ResizeMode mode)
        {
            // Setting the mode a section already has triggers no refresh.
            if (mode != _columnsInfo.GetResizeMode(column))
            {
                _columnsInfo.SetResizeMode(column, mode);
                Update();
            }
        }

        public void SetRowResizeMode(int row, ResizeMode mode)
        {
            if (mode != _rowsInfo.GetResizeMode(row))
            {
                _rowsInfo.SetResizeMode(row, mode);
                Update();
            }
        }

        /// <summary>
        /// Resets both section counts to the model's counts. Then, for every cell whose row or
        /// column is content-resized, it asks the binding for a size hint. An empty hint falls back
        /// to the default width and height. Each row and column keeps the largest value seen, so
        /// hints of 40 and 60 for a column give 60.
        /// </summary>
        private void UpdateSeries(AbstractModel model, IDataViewBinding binding)
        {
            if (model != null)
            {
                _rowsInfo.Count = model.RowsCount;
                _columnsInfo.Count = model.ColumnsCount;

                if (binding != null)
                {
                    int[] rows = new int[_rowsInfo.Count];
                    int[] columns = new int[_columnsInfo.Count];

                    for (int y = 0; y < _rowsInfo.Count; y++)
                    {
                        bool isRowContentResize = _rowsInfo.GetResizeMode(y) == ResizeMode.Content;
                        for (int x = 0; x < _columnsInfo.Count; x++)
                        {
                            bool isColumnContentResize = _columnsInfo.GetResizeMode(x) == ResizeMode.Content;
                            // Cells where neither the row nor the column is content-resized are
                            // never measured.
                            if (isColumnContentResize || isRowContentResize)
                            {
                                Index index = model.Index(y, x);
                                Size size = new Size(DefaultColumnWidth, DefaultRowHeight);
                                Type type = model.TypeRole(index);
                                Size s = binding.SizeHint(index, type);
                                if (!s.Equals(Size.Empty))
                                {
                                    size = s;
                                }

                                if (isRowContentResize && (size.Height > rows[y]))
                                {
                                    rows[y] = size.Height;
                                }
                                if (isColumnContentResize && (size.Width > columns[x]))
                                {
                                    columns[x] = size.Width;
                                }
                            }
                        }
                    }

                    // Only positive maxima are written, so rows and columns that got no
                    // measurement keep their existing sizes.
                    for (int i = 0; i < rows.Length; i++)
                    {
                        if (rows[i] > 0)
                        {
                            _rowsInfo.SetSize(i, rows[i]);
                        }
                    }

                    for (int i = 0; i < columns.Length; i++)
                    {
                        if (columns[i] > 0)
                        {
                            _columnsInfo.SetSize(i, columns[i]);
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Converts a content x coordinate to a column through the section. The touch handlers
        /// first add ContentOffset to a view point.
        /// </summary>
        public int ColumnAt(int x)
        {
            return _columnsInfo.Element(x);
        }

        public int RowAt(int y)
        {
            return _rowsInfo.Element(y);
        }

        #region Overrides

        /// <summary>
        /// Before initialization, OnInitialize performs the sizing instead.
        /// </summary>
        protected override void OnBindingChanged()
        {
            if (IsInitialized)
            {
                UpdateSeries(DataModel, Binding);
            }
            base.OnBindingChanged();
        }

        protected override void OnModelChanged()
        {
            if (IsInitialized)
            {
                UpdateSeries(DataModel, Binding);
            }
            base.OnModelChanged();
        }

        /// <summary>
        /// The section is changed first, so the re-measure in OnModelChanged sees the new count.
        /// The same order holds for the other three handlers.
        /// </summary>
        protected void OnRowsInserted(int startRow, int count)
        {
            _rowsInfo.Insert(startRow, count);
            UpdateAfterRowInsert();
            OnModelChanged();
        }

        protected void OnColumnsInserted(int startColumn, int count)
        {
            _columnsInfo.Insert(startColumn, count);
            UpdateAfterColumnInsert();
            OnModelChanged();
        }

        protected void OnRowsRemoved(int startRow, int count)
        {
            _rowsInfo.Remove(startRow, count);
            UpdateAfterRowRemove();
            OnModelChanged();
        }

        protected void OnColumnsRemoved(int startColumn, int count)
        {
            _columnsInfo.Remove(startColumn, count);
            UpdateAfterColumnRemove();
            OnModelChanged();
        }

        /// <summary>
        /// When the model reports no columns, the column section is given one entry.
        /// </summary>
        protected void UpdateAfterRowInsert()
        {
            if (Model.ColumnsCount == 0)
            {
                _columnsInfo.Insert(0, 1);
            }
        }

        protected void UpdateAfterColumnInsert()
        {
            if (Model.RowsCount == 0)
            {
                _rowsInfo.Insert(0, 1);
            }
        }

        /// <summary>
        /// When no rows remain, the column section is emptied as well, so the content size falls to
        /// zero on both axes.
        /// </summary>
        protected void UpdateAfterRowRemove()
        {
            if (Model.RowsCount == 0)
            {
                _columnsInfo.Clear();
            }
        }

        protected void UpdateAfterColumnRemove()
        {
            if (Model.ColumnsCount == 0)
            {
                _rowsInfo.Clear();
            }
        }

        /// <summary>
        /// Recomputes the content size from the sections, then refreshes the content.
        /// </summary>
        protected void Update()
        {
            if (IsInitialized)
            {
                UpdateGeometry();
                UpdateContent(true);
            }
        }

        protected override void UpdateGeometry()
        {
            int cw = _columnsInfo.Length();
            int rh = _rowsInfo.Length();
            // ContentSize is reassigned only when the total width or height actually differs.
            if ((ContentSize.Width != cw) || (ContentSize.Height != rh))
            {
                ContentSize = new Rectangle(0, 0, cw, rh);
            }
        }

        /// <summary>
        /// Receives a measured size for a cell during a content update. Only rows and columns in
        /// Content mode take the new size, and only an actual change sets _isContentChanged.
        /// </summary>
        protected override void SetContentSize(Size size, Index index)
        {
            int column = index.Column;
            int row = index.Row;
            // A cell can change both its column width and its row height in one call.
            if ((_columnsInfo.GetResizeMode(column) == ResizeMode.Content) && _columnsInfo.GetSize(column) != size.Width)
            {
                _isContentChanged = true;
                _columnsInfo.SetSize(column, size.Width);
            }
            if ((_rowsInfo.GetResizeMode(row) == ResizeMode.Content) && _rowsInfo.GetSize(row) != size.Height)
            {
                _isContentChanged = true;
                _rowsInfo.SetSize(row, size.Height);
            }
        }

        /// <summary>
        /// Clears the change flag at the start of each content pass, so only sizes that change in
        /// this pass count.
        /// </summary>
        protected override void BeginUpdateContent()
        {
            _isContentChanged = false;
        }

        protected override void EndUpdateContent()
        {
            // Re-runs geometry and content with the new sizes. A pass that changes nothing leaves
            // the flag false and ends there.
            if (_isContentChanged)
            {
                Update();
            }
        }

        /// <summary>
        /// The touch point is view-relative, so the scroll offset is added before looking up the
        /// column and row.
        /// </summary>
        protected override void OnPointTouch(Vector2D point)
        {
            int column = ColumnAt((int)point.X + (int)ContentOffset.X);
            int row = RowAt((int)point.Y + (int)ContentOffset.Y);
            if (Model != null)
            {
                Index cell = Model.Index(row, column);
                // Touches outside any model cell do not dispatch.
                if (cell.IsValid)
                {
                    DoIndexTouch(cell);
                }
            }
        }

        protected override void OnPointTouchUp(Vector2D point)
        {
            int column = ColumnAt((int)point.X + (int)ContentOffset.X);
            int row = RowAt((int)point.Y + (int)ContentOffset.Y);
            if (Model != null)
            {
                Index cell = Model.Index(row, column);
                if (cell.IsValid)
                {
                    DoIndexTouchUp(cell);
                }
            }
        }

        #endregion

        /// <summary>
        /// Row heights live here; VisualRect, VisibleIndexes, RowAt and UpdateGeometry all read
        /// from this section.
        /// </summary>
        private readonly Section _rowsInfo = new Section();
        private readonly Section _columnsInfo = new Section();
        /// <summary>
        /// Set by SetContentSize and checked in EndUpdateContent.
        /// </summary>
        private bool _isContentChanged;
    }
}
