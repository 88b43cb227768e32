// Stand-in for Excel (Microsoft.Office.Interop.Excel), which can't run here. Compiled into the extensions, as Visual
// Studio embeds Excel's interop types there (the extensions' own Range.cs is one of them). It opens a workbook saved as
// CSV, as Excel does: one worksheet, numbers as double, text as string, empty cells as null. Members that the
// extensions call only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public Application()
        {
            Workbooks = new Workbooks();
        }

        public Workbooks Workbooks { get; private set; }

        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        /// <summary>
        /// Opens a workbook saved as CSV
        /// </summary>
        public Workbook Open(string Filename)
        {
            return new Workbook(ReadCsv(File.ReadAllText(Filename)));
        }

        /// <summary>
        /// Reads comma-separated rows, fields quoted as Excel writes them ("" inside quotes is one quote)
        /// </summary>
        private static List<List<object>> ReadCsv(string Text)
        {
            List<List<object>> Rows = new List<List<object>>();
            List<object> Row = new List<object>();
            StringBuilder Field = new StringBuilder();
            bool Quoted = false;

            for (int i = 0; i < Text.Length; i++)
            {
                char c = Text[i];
                if (Quoted)
                {
                    if (c != '"')
                        Field.Append(c);
                    else if (i + 1 < Text.Length && Text[i + 1] == '"')
                        Field.Append(Text[++i]);
                    else
                        Quoted = false;
                }
                else if (c == '"')
                    Quoted = true;
                else if (c == ',' || c == '\n')
                {
                    Row.Add(CellValue(Field.ToString()));
                    Field.Clear();
                    if (c == '\n')
                    {
                        Rows.Add(Row);
                        Row = new List<object>();
                    }
                }
                else if (c != '\r')
                    Field.Append(c);
            }
            if (Field.Length > 0 || Row.Count > 0)
            {
                Row.Add(CellValue(Field.ToString()));
                Rows.Add(Row);
            }
            return Rows;
        }

        private static object CellValue(string Text)
        {
            double Number;
            if (Text.Length == 0)
                return null;
            if (double.TryParse(Text, NumberStyles.Float, CultureInfo.InvariantCulture, out Number))
                return Number;
            return Text;
        }
    }

    public class Workbook
    {
        internal Workbook(List<List<object>> Rows)
        {
            Worksheets = new Sheets(new Worksheet(Rows));
        }

        public Sheets Worksheets { get; private set; }

        public void Close(bool SaveChanges)
        {
        }
    }

    public class Sheets
    {
        private Worksheet[] _sheets;

        internal Sheets(params Worksheet[] Sheets)
        {
            _sheets = Sheets;
        }

        /// <summary>
        /// The worksheet by its number, from 1
        /// </summary>
        public object this[object Index]
        {
            // Takes the sheet number only. Excel's Worksheets also takes a sheet name, which here
            // makes Convert.ToInt32 throw.
            get { return _sheets[Convert.ToInt32(Index) - 1]; }
        }
    }

    public class Worksheet
    {
        private object[,] _cells;

        internal Worksheet(List<List<object>> Rows)
        {
            int LastRow = 0, LastColumn = 0;
            for (int r = 0; r < Rows.Count; r++)
            {
                for (int c = 0; c < Rows[r].Count; c++)
                {
                    if (Rows[r][c] != null)
                    {
                        LastRow = Math.Max(LastRow, r + 1);
                        LastColumn = Math.Max(LastColumn, c + 1);
                    }
                }
            }

            _cells = new object[Math.Max(LastRow, 1), Math.Max(LastColumn, 1)];
            for (int r = 0; r < LastRow; r++)
            {
                for (int c = 0; c < Rows[r].Count && c < LastColumn; c++)
                {
                    _cells[r, c] = Rows[r][c];
                }
            }
        }

        /// <summary>
        /// The range from A1 to the last used cell
        /// </summary>
        public Range UsedRange
        {
            // Always starts at A1, while Excel's UsedRange starts at the first used cell. Leading
            // empty rows or columns count here.
            get { return new CellRange(_cells, 0, 0, _cells.GetLength(0), _cells.GetLength(1), CellRange.CountOf.Cells); }
        }
    }
}
