using System;

namespace Pulse.MVC
{
    /// <summary>
    /// A cell of a model: its row and column. Indices are equal when row and column are, whatever
    /// model they carry (views key their items by position).
    /// </summary>
    public struct Index : IEquatable<Index>
    {
        public readonly AbstractModel Model;
        public readonly int Row;
        public readonly int Column;

        public Index(AbstractModel model, int row, int column)
        {
            Model = model;
            Row = row;
            Column = column;
        }

        /// <summary>
        /// A cell by position only, with no model (a key for views kept by position).
        /// </summary>
        public Index(int row, int column) : this(null, row, column)
        {
        }

        /// <summary>
        /// The cell lies in its model: row and column within the model's counts.
        /// </summary>
        public bool IsValid
        {
            get { return Model != null && Row >= 0 && Column >= 0 && Row < Model.RowsCount && Column < Model.ColumnsCount; }
        }

        public bool Equals(Index other)
        {
            return Row == other.Row && Column == other.Column;
        }

        public override bool Equals(object obj)
        {
            return obj is Index && Equals((Index)obj);
        }

        public override int GetHashCode()
        {
            return (Row * 397) ^ Column;
        }

        public static bool operator ==(Index a, Index b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Index a, Index b)
        {
            return !a.Equals(b);
        }
    }
}
