/*
 * Tests the extensions' price-list import, SOP import and version number against the stubs. Each
 * price-list test writes CSV text to a temporary file, which the Excel stub opens as a one-sheet
 * workbook, and reads the outcome back through the GP_ methods. The SOP import runs against the GP
 * Connection stub, whose Connect always reports a failed login.
 */
using System.IO;
using OBDAVIO.Alnonix.V14.Extensions.M00;
using OBDAVIO.Alnonix.V14.Extensions.M16;
using OBDAVIO.Alnonix.V14.Extensions.M42;
using Xunit;

namespace OBDAVIO.Tests
{
    public class ExtensionsTests
    {
        /// <summary>
        /// This is row 1 of the worksheet, so the first data row is row 2, and the import finds
        /// each column by these header names.
        /// </summary>
        private const string Header = "Price Type,Item Number,Currency ID,PriceLevel,U Of M,To QTY,U Of M Price,Base On U Of M\r\n";

        /// <summary>
        /// The file is deleted right after the import. This is possible because the Excel stub
        /// reads all of it when it opens the workbook.
        /// </summary>
        private static ImportPriceLists Import(string Csv, out bool Imported)
        {
            string FileName = Path.GetTempFileName();
            File.WriteAllText(FileName, Csv);
            ImportPriceLists PriceLists = new ImportPriceLists();
            Imported = PriceLists.GP_ImportPriceLists(FileName);
            File.Delete(FileName);
            return PriceLists;
        }

        [Fact]
        public void PriceListImportReadsEachPriceLine()
        {
            bool Imported;
            ImportPriceLists PriceLists = Import(Header + "1,100XLG,Z-US$,RETAIL,Each,999999.99,12.5,Each\r\n,,,,,,,\r\n2,\"ACCS-CRD-12WH\",Z-US$,\"RETAIL, EU\",Box,10,15,Each\r\n", out Imported);

            Assert.True(Imported, PriceLists.GP_GetErrorMessage());
            Assert.Equal(2, PriceLists.GP_NumberOfItemPriceLines());
            Assert.True(PriceLists.GP_GetItemPriceLine(1));
            // Numbers come back as text. The stub reads 2 and 10 as doubles, and the import gives
            // "2" and "10".
            Assert.Equal(new[] { "4", "ACCS-CRD-12WH", "Z-US$", "RETAIL, EU", "Box", "2", "10" },
                new[] { PriceLists.IPL_ExcelRowNumber, PriceLists.IPL_ItemNumber, PriceLists.IPL_CurrencyID, PriceLists.IPL_PriceLevel, PriceLists.IPL_UOfM, PriceLists.IPL_PriceType, PriceLists.IPL_ToQty });
            Assert.True(PriceLists.GP_GetItemPriceLine(0));
            Assert.Equal(new[] { "2", "100XLG", "999999.99", "12.5", "Each" },
                new[] { PriceLists.IPL_ExcelRowNumber, PriceLists.IPL_ItemNumber, PriceLists.IPL_ToQty, PriceLists.IPL_Price, PriceLists.IPL_BaseOnUOfM });
            // Index 2 is one past the last of the two lines, so the line is not found.
            Assert.False(PriceLists.GP_GetItemPriceLine(2));
        }

        [Fact]
        public void PriceListImportRejectsAWorksheetWithoutAColumnOrDetails()
        {
            bool Imported;
            // The header loses its first column, and the data row has the seven fields that are
            // left.
            ImportPriceLists PriceLists = Import(Header.Replace("Price Type,", "") + "100XLG,Z-US$,RETAIL,Each,1,12.5,Each\r\n", out Imported);

            Assert.False(Imported);
            Assert.Contains("Price Type column not found in the Excel Work Sheet.", PriceLists.GP_GetErrorMessage());

            // A header with no rows after it gives a worksheet of one row, which holds nothing to
            // import.
            PriceLists = Import(Header, out Imported);

            Assert.False(Imported);
            Assert.Contains("No details found in the Excel Work Sheet to import.", PriceLists.GP_GetErrorMessage());
        }

        [Fact]
        public void SOPImportFailsWithoutAGPLogin()
        {
            SOPImport Import = new SOPImport();

            // GPConnection's Connect always sets FailedLogin, so the import stops at the login and
            // no SOP number is handed out.
            Assert.False(Import.GP_SOPImport("PO0001", "ACETRAVE0001", "SOPIMPORT", "000-4100-00", "2026-12-11", "TWO", "GPSERVER", "sa", "password"));
            Assert.StartsWith("Error: ", Import.GP_GetErrorMessage());
            Assert.Contains("The Dynamics GP Login failed", Import.GP_GetErrorMessage());
            Assert.Null(Import.GP_GetLastSOPNumber());
        }

        [Fact]
        public void VersionNumberIsTheExtensionsVersion()
        {
            Assert.Equal(typeof(General).Assembly.GetName().Version.ToString(), new General().GP_GetVersionNo());
        }
    }
}
