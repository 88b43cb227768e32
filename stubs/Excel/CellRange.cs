// Stand-in for Excel's ranges: the extensions' Range over a worksheet's grid of cells (see Application.cs). Read only.
using System;
using System.Collections;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// The extensions read only single cells through Value2.
    /// </summary>
    internal class CellRange : Range
    {
        internal enum CountOf { Cells, Rows, Columns }

        private object[,] _cells;
        private int _firstRow;
        private int _firstColumn;
        private int _rows;
        private int _columns;
        private CountOf _countOf;

        internal CellRange(object[,] Cells, int FirstRow, int FirstColumn, int Rows, int Columns, CountOf Count)
        {
            _cells = Cells;
            _firstRow = FirstRow;
            _firstColumn = FirstColumn;
            _rows = Rows;
            _columns = Columns;
            _countOf = Count;
        }

        public int Count
        {
            get
            {
                switch (_countOf)
                {
                    case CountOf.Rows:
                        return _rows;
                    case CountOf.Columns:
                        return _columns;
                }
                return _rows * _columns;
            }
        }

        /// <summary>
        /// The cell at the row and column, from 1, relative to the range
        /// </summary>
        object Range.this[object RowIndex, object ColumnIndex]
        {
            get { return new CellRange(_cells, _firstRow + Convert.ToInt32(RowIndex) - 1, _firstColumn + Convert.ToInt32(ColumnIndex) - 1, 1, 1, CountOf.Cells); }
            set { throw new NotSupportedException("The workbook is read only"); }
        }

        /// <summary>
        /// The value of the range's first cell, null when empty: the extensions read single cells only
        /// </summary>
        public object Value2
        {
            // Only the first cell's value is given, even for a range of many cells, where Excel
            // returns a two-dimensional array.
            get { return CellAt(_firstRow, _firstColumn); }
            // Setting throws here, where Excel writes the value into the cells.
            set { throw new NotSupportedException("The workbook is read only"); }
        }

        public Range Cells
        {
            get { return new CellRange(_cells, _firstRow, _firstColumn, _rows, _columns, CountOf.Cells); }
        }

        public Range Columns
        {
            get { return new CellRange(_cells, _firstRow, _firstColumn, _rows, _columns, CountOf.Columns); }
        }

        public Range Rows
        {
            get { return new CellRange(_cells, _firstRow, _firstColumn, _rows, _columns, CountOf.Rows); }
        }

        public IEnumerator GetEnumerator()
        {
            for (int r = 0; r < _rows; r++)
            {
                for (int c = 0; c < _columns; c++)
                {
                    yield return new CellRange(_cells, _firstRow + r, _firstColumn + c, 1, 1, CountOf.Cells);
                }
            }
        }

        private object CellAt(int Row, int Column)
        {
            if (Row < 0 || Column < 0 || Row >= _cells.GetLength(0) || Column >= _cells.GetLength(1))
                return null;
            return _cells[Row, Column];
        }
    }
}
