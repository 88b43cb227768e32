/*
 * Reads a price list from the first worksheet of an Excel file through Office interop and turns
 * each data row into an ItemPriceLine. Results are handed out one line at a time through public
 * string fields. A caller runs GP_ImportPriceLists, then GP_NumberOfItemPriceLines, then
 * GP_GetItemPriceLine for each index, reading the IPL_ fields after each call; on failure
 * GP_GetErrorMessage returns the text stored in Globals.Error. Row 1 of the used range must hold
 * the headers, whose positions are found once during validation and cached in ColumnNames and
 * Columns. CurrentRow and CurrentColumn record the cell being read, so after an error while
 * reading rows they identify that cell.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;


using Excel = Microsoft.Office.Interop.Excel;

namespace OBDAVIO.Alnonix.V14.Extensions.M42
{
    /// <summary>
    /// One price row from the sheet; ExcelRowNumber is the row's index within the used range,
    /// counting the header as row 1.
    /// </summary>
    public class ItemPriceLine
    {
        public long ExcelRowNumber       = 0;
        public string ItemNumber         = "";
        public string CurrencyID         = "";
        public string PriceLevel         = "";
        public string UOfM               = "";
        public Int16 PriceType           = 0; 
        public decimal ToQty             = 0;
        public decimal Price             = 0;
        public string BaseOnUOfM         = "";
    }

    /// <summary>
    /// Vendor plus its list of POLine entries; the list starts empty, never null.
    /// </summary>
    public class POHeader
    {
        public string VendorID = "";

        public List<POLine> POLines = new List<POLine>(); 
    }

    public class POLine
    {
        public string Site          = "";
        public string ItemNumber    = "";
        public string VendorItemNumber = ""; 
        public string UOfM          = "";
        public decimal Qty          = 0;
        public decimal UnitCost     = 0;
        public string Currency      = "";
    }

    public class ImportPriceLists
    {
        protected Excel.Application _excelApp               = null;
        protected Excel.Workbook _excelWorkBook             = null;
        protected Excel.Worksheet _excelWorkSheet           = null;
        protected Excel.Range _excelRange                   = null;

        /// <summary>
        /// Null until GP_ImportPriceLists runs, so GP_NumberOfItemPriceLines and
        /// GP_GetItemPriceLine throw if called first.
        /// </summary>
        protected List<ItemPriceLine> _itemPriceLines       = null; 

        /// <summary>
        /// Parallel lists: ColumnNames[i] is a header text and Columns[i] its 1-based column within
        /// the used range.
        /// </summary>
        public List<string> ColumnNames; 
        public List<int> Columns; 

        #region "Public Variables"

        /// <summary>
        /// String copies of the line selected by GP_GetItemPriceLine; numeric values are turned
        /// into text with string.Format.
        /// </summary>
        public string IPL_ExcelRowNumber = "";
        public string IPL_ItemNumber = "";
        public string IPL_CurrencyID = "";
        public string IPL_PriceLevel = "";
        public string IPL_UOfM = "";
        public string IPL_PriceType = "";
        public string IPL_ToQty = "";
        public string IPL_Price = "";
        public string IPL_BaseOnUOfM = "";

        /// <summary>
        /// Header and data row currently being read; the column resets to null after each row and
        /// the row to 0 after a full pass.
        /// </summary>
        public string CurrentColumn                         = null; 
        public int CurrentRow                               = 0;

        #endregion

        #region "External functions"

        /// <summary>
        /// Returns true only when the sheet passes validation and every row converts; any exception
        /// is caught and stored in Globals.Error instead of being thrown.
        /// </summary>
        public bool GP_ImportPriceLists(string pFileName)
        {
            bool lvReturn = false;
            Excel.Workbooks lWorkBooks = null;
            Excel.Sheets lWorkSheets = null;
            try
            {
                Globals.Error = "";
                // Fresh lists for each import, so results and the column cache from an earlier
                // file do not carry over; after a failure the list keeps the rows read before the
                // error.
                _itemPriceLines = new List<ItemPriceLine>();
                ColumnNames = new List<string>();
                Columns = new List<int>();

                _excelApp = new Excel.Application();
                lWorkBooks = _excelApp.Workbooks;
                _excelWorkBook = lWorkBooks.Open(pFileName);
                lWorkSheets = _excelWorkBook.Worksheets;
                // Worksheet indexes in Excel interop start at 1, so this is the first sheet.
                _excelWorkSheet = (Excel.Worksheet)lWorkSheets[1];
                _excelRange = _excelWorkSheet.UsedRange;

                ValidateExcelWorkSheet();
                BuildItemPriceLineCollection();
                lvReturn = true;
            }
            catch (Exception ex)
            {
                Globals.Error = Globals.GetError(ex);
            }
            finally
            {
                // The workbook is closed without saving and Excel is quit before the references
                // are released, children first and the application last.
                if (_excelWorkBook != null) _excelWorkBook.Close(false);
                if (_excelApp != null) _excelApp.Quit();

                Globals.ReleaseObject(_excelRange);
                Globals.ReleaseObject(_excelWorkSheet);
                Globals.ReleaseObject(lWorkSheets);
                Globals.ReleaseObject(_excelWorkBook);
                Globals.ReleaseObject(lWorkBooks);
                Globals.ReleaseObject(_excelApp);
                _excelRange = null;
                _excelWorkSheet = null;
                _excelWorkBook = null;
                _excelApp = null;
            }
            return lvReturn;
        }

        public int GP_NumberOfItemPriceLines()
        {
            return _itemPriceLines.Count; 
        }

        /// <summary>
        /// Copies the line at pIndex into the IPL_ fields and returns true; an index at or past the
        /// end returns false and leaves the fields as they were, while a negative index throws from
        /// the list indexer.
        /// </summary>
        public bool GP_GetItemPriceLine(int pIndex)
        {
            if (pIndex < _itemPriceLines.Count)
            {
                IPL_ExcelRowNumber = string.Format("{0}", _itemPriceLines[pIndex].ExcelRowNumber); 
                IPL_ItemNumber          = _itemPriceLines[pIndex].ItemNumber;
                IPL_CurrencyID          = _itemPriceLines[pIndex].CurrencyID;
                IPL_PriceLevel          = _itemPriceLines[pIndex].PriceLevel;
                IPL_UOfM                = _itemPriceLines[pIndex].UOfM;
                IPL_PriceType           = string.Format("{0}", _itemPriceLines[pIndex].PriceType);
                IPL_ToQty               = string.Format("{0}", _itemPriceLines[pIndex].ToQty);
                IPL_Price               = string.Format("{0}", _itemPriceLines[pIndex].Price);
                IPL_BaseOnUOfM          = _itemPriceLines[pIndex].BaseOnUOfM;
                return true; 
            }
            return false; 
        }

        public string GP_GetErrorMessage()
        {
            return Globals.Error; 
        }

        #endregion

        #region "Excel functions"

        private void ValidateExcelWorkSheet()
        {
            // Fewer than two used rows means there is at most a header row and no data.
            if (_excelRange.Rows.Count < 2)
            {
                throw new ApplicationException("No details found in the Excel Work Sheet to import."); 
            }

            // Headers must match these texts apart from case, so the sheet needs "PriceLevel"
            // written without a space; validation stops at the first header not found.
            CheckColumnExists("Price Type");
            CheckColumnExists("Item Number");
            CheckColumnExists("Currency ID");
            CheckColumnExists("PriceLevel");
            CheckColumnExists("U Of M");
            CheckColumnExists("To QTY");
            CheckColumnExists("U Of M Price");
            CheckColumnExists("Base On U Of M");
        }

        /// <summary>
        /// Throws when the header is absent; otherwise records its name and position so later
        /// lookups skip the sheet scan.
        /// </summary>
        private void CheckColumnExists(string pColumnName)
        {
            int lColumn = FindColumn(pColumnName);
            if (lColumn == 0) throw new ApplicationException(string.Format("{0} column not found in the Excel Work Sheet.", pColumnName));

            ColumnNames.Add(pColumnName);
            Columns.Add(lColumn);
        }

        /// <summary>
        /// Returns the 1-based column of the header within the used range, or 0 if nothing in row 1
        /// matches. The cache is searched first with an exact match; the sheet scan compares
        /// case-insensitively, so "to qty" matches "To QTY", and the leftmost match wins.
        /// </summary>
        private int FindColumn(string pColumnName)
        {
            // check the array
            int lIndex;
            for (lIndex = 0; lIndex < ColumnNames.Count; lIndex ++)
            {
                if (ColumnNames[lIndex] == pColumnName) return Columns[lIndex];
            }
            for (int lColumn = 1; lColumn <= _excelRange.Columns.Count; lColumn++) {
                try
                {
                    // An empty header cell has a null Value2, so ToString throws and the catch
                    // skips that column.
                    string lColumnValue = (_excelRange.Cells[1, lColumn] as Excel.Range).Value2.ToString();
                    if (lColumnValue.ToUpper() == pColumnName.ToUpper()) return lColumn; 
                }
                catch (Exception exc)
                { 
                }
            }
            return 0;
        }

        /// <summary>
        /// Walks the data rows from 2 to the last used row, skipping any row whose item number,
        /// currency ID and price level are all empty.
        /// </summary>
        private void BuildItemPriceLineCollection()
        {
            for (int lRow = 2; lRow <= _excelRange.Rows.Count; lRow ++)
            {
                ItemPriceLine lItemPriceLine = new ItemPriceLine();

                lItemPriceLine.ExcelRowNumber = lRow; 
                CurrentRow = lRow;

                lItemPriceLine.ItemNumber = GetCellValue(lRow, "Item Number", "");
                lItemPriceLine.CurrencyID = GetCellValue(lRow, "Currency ID", "");
                lItemPriceLine.PriceLevel = GetCellValue(lRow, "PriceLevel", "");
                lItemPriceLine.UOfM = GetCellValue(lRow, "U Of M", "");
                // Empty numeric cells fall back to the default 0, which converts cleanly; text
                // such as "abc" makes Convert throw, ending the import with CurrentRow and
                // CurrentColumn still on that cell.
                lItemPriceLine.PriceType = Convert.ToInt16(GetCellValue(lRow, "Price Type", 0));
                lItemPriceLine.ToQty = Convert.ToDecimal(GetCellValue(lRow, "To QTY", 0));
                lItemPriceLine.Price = Convert.ToDecimal(GetCellValue(lRow, "U Of M Price", 0));
                // With a default of 0, an empty Base On U Of M cell yields the string "0" rather
                // than an empty string.
                lItemPriceLine.BaseOnUOfM = GetCellValue(lRow, "Base On U Of M", 0);

                CurrentColumn = null; 

                if (lItemPriceLine.ItemNumber == "" && lItemPriceLine.CurrencyID == "" && lItemPriceLine.PriceLevel == "")
                { }
                else _itemPriceLines.Add(lItemPriceLine); 
            }
            CurrentRow = 0; 
        }

        /// <summary>
        /// Reads the cell's raw Value2 and returns it as text, or the default's text when the cell
        /// is empty; the column comes from the cache filled during validation.
        /// </summary>
        private string GetCellValue(int pRow, string pColumn, object pDefault)
        {
            CurrentColumn = pColumn; 

            object lCellValue = (_excelRange.Cells[pRow, FindColumn(pColumn)] as Excel.Range).Value2;

            if (lCellValue == null) return pDefault.ToString(); 

            return lCellValue.ToString();
        }

        #endregion
    }

}
