/*
 * Lays out the cached scroll view as a grid whose row heights and column widths live in two
 * Section objects that give each element's size, offset and resize mode. When the model or binding
 * changes, UpdateSeries sizes the Content rows and columns from the binding's size hints. During a
 * content pass, SetContentSize adjusts them from actual view sizes. VisibleIndexes walks rows and
 * columns from the scroll offset until the view's bounds are covered. A size change during a pass
 * sets _isContentChanged, and EndUpdateContent then runs Update, which recomputes ContentSize and
 * starts another pass.
 */
using System;
using System.Collections.Generic;

using Pulse;
using Pulse.Scene;
using Pulse.MVC;

namespace BelviRen.Common.CachedTable
{
    public class CachedTableViewNode : AbstractCachedScrollViewNode
    {
        /// <summary>
        /// Offset, GetSize and Element convert between element numbers and content coordinates for
        /// rows and columns.
        /// </summary>
        private readonly Section _rowsInfo = new Section();
        private readonly Section _columnsInfo = new Section();

        /// <summary>
        /// Set when SetContentSize changes a section during a pass, and reset by
        /// BeginUpdateContent.
        /// </summary>
        private bool _isContentChanged;

        public CachedTableViewNode(Game game, int cacheSize)
            : this(game, null, cacheSize)
        {
        }

        public CachedTableViewNode(Game game, IDataViewBinding binding, int cacheSize)
            : base(game, binding, cacheSize)
        {
            // By default every row and column follows its content, so UpdateSeries and
            // SetContentSize may resize it.
            DefaultColumnResizeMode = ResizeMode.Content;
            DefaultRowResizeMode = ResizeMode.Content;
        }

        #region CachedTableViewNode

        public override AbstractModel DataModel
        {
            get { return base.DataModel; }
            set
            {
                // The row and column events move to the new model around the base setter, which
                // handles DataChanged and the pool.
                if (Model != null)
                {
                    Model.ColumnsInserted -= OnColumnsInserted;
                    Model.ColumnsRemoved -= OnColumnsRemoved;
                    Model.RowsInserted -= OnRowsInserted;
                    Model.RowsRemoved -= OnRowsRemoved;
                }

                // The base setter ends in OnModelChanged, so the sections are recomputed before
                // the new events are subscribed.
                base.DataModel = value;

                if (Model != null)
                {
                    Model.ColumnsInserted += OnColumnsInserted;
                    Model.ColumnsRemoved += OnColumnsRemoved;
                    Model.RowsInserted += OnRowsInserted;
                    Model.RowsRemoved += OnRowsRemoved;
                }
            }
        }

        protected override void OnInitialize()
        {
            // Sections are sized before base.OnInitialize runs UpdateGeometry, so the first
            // ContentSize and the first visible set use them.
            UpdateSeries(DataModel, Binding);
            base.OnInitialize();
        }

        public RectangleF VisualRect(int column, int row)
        {
            var x = _columnsInfo.Offset(column);
            var y = _rowsInfo.Offset(row);
            var width = _columnsInfo.GetSize(column);
            var height = _rowsInfo.GetSize(row);
            return new RectangleF(x, y, width, height);
        }

        public override RectangleF VisualRect(Index index)
        {
            return VisualRect(index.Column, index.Row);
        }

        public override List<VisualIndex> VisibleIndexes()
        {
            var indexList = new List<VisualIndex>(50);
            var columnsCount = DataModel.ColumnsCount;
            var rowsCount = DataModel.RowsCount;
            var xOffset = (int)ContentOffset.X;
            var yOffset = (int)ContentOffset.Y;
            var width = BoundingRect.Width;
            var height = BoundingRect.Height;
            // The first row and column are those found at the content offset, clamped into the
            // model's range.
            var firstColumn = MathHelper.Clamp(_columnsInfo.Element(xOffset), 0, columnsCount - 1);
            var firstRow = MathHelper.Clamp(_rowsInfo.Element(yOffset), 0, rowsCount - 1);
            var row = firstRow;
            var result = VisualRect(firstColumn, firstRow);
            // A row is added while its top lies above the bottom edge of the view, so a partly
            // shown last row is included. Example: with rows 40 high, yOffset 100 and height 120,
            // if Element(100) gives row 2 at offset 80, rows 2 to 5 are added with tops 80, 120,
            // 160 and 200, and the walk stops at 240, which is past 220.
            for (float vy = result.Y; vy < yOffset + height && row < rowsCount; row++)
            {
                var column = firstColumn;
                var rowHeight = _rowsInfo.GetSize(row);
                for (float vx = result.X; vx < xOffset + width && column < columnsCount; column++)
                {
                    var columnWidth = _columnsInfo.GetSize(column);
                    var index = DataModel.Index(row, column);
                    // Rectangles are in content coordinates and start from the first cell's own
                    // offset, not from the scroll offset.
                    indexList.Add(new VisualIndex(index, new RectangleF(vx, vy, columnWidth, rowHeight)));
                    vx += columnWidth;
                }
                vy += rowHeight;
            }
            return indexList;
        }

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
        /// The size is stored at once, but Update relayouts only after initialization.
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
            // An unchanged mode skips the relayout.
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
        /// Computes each Content row and column size as the largest size hint among its cells. When
        /// the hint is Size.Empty, the default size is used instead.
        /// </summary>
        private void UpdateSeries(AbstractModel model, IDataViewBinding binding)
        {
            if (model != null)
            {
                // The counts are taken from the model even when no binding is set.
                _rowsInfo.Count = model.RowsCount;
                _columnsInfo.Count = model.ColumnsCount;
                if (binding != null)
                {
                    var rowHeight = new int[_rowsInfo.Count];
                    var columnWidth = new int[_columnsInfo.Count];
                    for (int row = 0; row < _rowsInfo.Count; row++)
                    {
                        var useRow = _rowsInfo.GetResizeMode(row) == ResizeMode.Content;
                        for (int column = 0; column < _columnsInfo.Count; column++)
                        {
                            var useColumn = _columnsInfo.GetResizeMode(column) == ResizeMode.Content;
                            // Cells in neither a Content row nor a Content column are skipped, and
                            // their hint is not read.
                            if (useColumn || useRow)
                            {
                                var index = model.Index(row, column);
                                // Example: a Content column with hints 80 and 120 wide plus one
                                // Size.Empty hint, with DefaultColumnWidth 100, gets width 120.
                                var size = new Size(DefaultColumnWidth, DefaultRowHeight);
                                var objType = model.TypeRole(index);
                                var itemSize = binding.SizeHint(index, objType);
                                if (!itemSize.Equals(Size.Empty))
                                {
                                    size = itemSize;
                                }
                                // Only Content rows gather heights and only Content columns gather
                                // widths, so a cell in a Content row but a fixed column adds only
                                // its height.
                                if (useRow && size.Height > rowHeight[row])
                                {
                                    rowHeight[row] = size.Height;
                                }
                                if (useColumn && size.Width > columnWidth[column])
                                {
                                    columnWidth[column] = size.Width;
                                }
                            }
                        }
                    }
                    for (int index = 0; index < rowHeight.Length; index++)
                    {
                        // A zero means no Content cell gave a size, so the existing section size
                        // stays.
                        if (rowHeight[index] > 0)
                        {
                            _rowsInfo.SetSize(index, rowHeight[index]);
                        }
                    }
                    for (int index = 0; index < columnWidth.Length; index++)
                    {
                        if (columnWidth[index] > 0)
                        {
                            _columnsInfo.SetSize(index, columnWidth[index]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a content x coordinate to a column; touch handling adds the scroll offset before
        /// calling it.
        /// </summary>
        public int ColumnAt(int x)
        {
            return _columnsInfo.Element(x);
        }

        public int RowAt(int y)
        {
            return _rowsInfo.Element(y);
        }

        #endregion

        #region Protected methods

        protected override void OnBindingChanged()
        {
            if (IsInitialized)
            {
                // Sections are recomputed before the base handler runs UpdateGeometry and
                // UpdateContent.
                UpdateSeries(DataModel, Binding);
            }
            base.OnBindingChanged();
        }

        protected override void OnModelChanged()
        {
            if (IsInitialized)
            {
                // The base handler then passes _itemSize for column 0 and every row, which
                // replaces the hints computed here wherever those sections are Content.
                UpdateSeries(DataModel, Binding);
            }
            base.OnModelChanged();
        }

        protected void OnRowsInserted(int startRow, int count)
        {
            // The section changes at the given position, and then OnModelChanged recomputes sizes
            // and rebuilds the views.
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

        protected void UpdateAfterRowInsert()
        {
            // Inserting rows into a model with no columns still gives the column section one
            // entry.
            if (Model.ColumnsCount == 0)
                _columnsInfo.Insert(0, 1);
        }

        protected void UpdateAfterColumnInsert()
        {
            if (Model.RowsCount == 0)
                _rowsInfo.Insert(0, 1);
        }

        protected void UpdateAfterRowRemove()
        {
            // When the last row is removed, the column section is cleared as well.
            if (Model.RowsCount == 0)
                _columnsInfo.Clear();
        }

        protected void UpdateAfterColumnRemove()
        {
            if (Model.ColumnsCount == 0)
                _rowsInfo.Clear();
        }

        /// <summary>
        /// Recomputes ContentSize and rebuilds the visible views with new positions; before
        /// initialization it does nothing.
        /// </summary>
        protected void Update()
        {
            if (IsInitialized)
            {
                UpdateGeometry();
                UpdateContent(true);
            }
        }

        #endregion

        #region Abstract implementation

        protected override void UpdateGeometry()
        {
            // The content size is the total length of all columns and of all rows, and ContentSize
            // is reassigned only when it differs.
            var width = _columnsInfo.Length();
            var height = _rowsInfo.Length();
            if (ContentSize.Width != width || ContentSize.Height != height)
            {
                ContentSize = new Rectangle(0, 0, width, height);
            }
        }

        /// <summary>
        /// Only Content sections are resized, and only when the size differs. Any such change marks
        /// the content as changed, and EndUpdateContent then runs a relayout.
        /// </summary>
        protected override void SetContentSize(Size size, Index index)
        {
            var column = index.Column;
            var row = index.Row;
            if (_columnsInfo.GetResizeMode(column) == ResizeMode.Content && _columnsInfo.GetSize(column) != size.Width)
            {
                _isContentChanged = true;
                _columnsInfo.SetSize(column, size.Width);
            }
            if (_rowsInfo.GetResizeMode(row) == ResizeMode.Content && _rowsInfo.GetSize(row) != size.Height)
            {
                _isContentChanged = true;
                _rowsInfo.SetSize(row, size.Height);
            }
        }

        protected override void BeginUpdateContent()
        {
            _isContentChanged = false;
        }

        protected override void EndUpdateContent()
        {
            // Update starts a nested pass, and passes repeat until one changes no size. Example: a
            // Content column 100 wide holding a 120x40 view becomes 120 wide and sets the flag;
            // Update then runs a second pass, where the sizes match and no further pass follows.
            if (_isContentChanged)
            {
                Update();
            }
        }

        protected override void OnPointTouch(Vector2D point)
        {
            // The touch point is in view coordinates; adding the scroll offset gives the content
            // coordinates the sections expect.
            var x = ColumnAt((int)point.X + (int)ContentOffset.X);
            var y = RowAt((int)point.Y + (int)ContentOffset.Y);
            if (Model != null)
            {
                // Model.Index takes the row first and then the column, and the event is raised
                // only for a valid index.
                var index = Model.Index(y, x);
                if (index.IsValid)
                {
                    DoIndexTouch(index);
                }
            }
        }

        /// <summary>
        /// Uses the same mapping as OnPointTouch but raises IndexTouchUp.
        /// </summary>
        protected override void OnPointTouchUp(Vector2D point)
        {
            var x = ColumnAt((int)point.X + (int)ContentOffset.X);
            var y = RowAt((int)point.Y + (int)ContentOffset.Y);
            if (Model != null)
            {
                var index = Model.Index(y, x);
                if (index.IsValid)
                {
                    DoIndexTouchUp(index);
                }
            }
        }

        #endregion
    }
}
