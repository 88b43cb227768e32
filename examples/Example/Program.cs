/*
 * Prints the extensions' version, then picks one of three commands by the first argument and the
 * exact argument count, and returns the exit code. The code is 0 on success, 1 when the chosen
 * command fails and 2 on a wrong call that has arguments. The pricelist command imports a file and
 * walks its price lines by index, sopimport hands nine arguments straight to the import, and
 * salesdoc opens a SQL Server connection and prints one sales document.
 */
using System;
using System.Data.SqlClient;
using OBDAVIO.Alnonix.V14.Extensions.M00;
using OBDAVIO.Alnonix.V14.Extensions.M16;
using OBDAVIO.Alnonix.V14.Extensions.M42;
using OBDAVIO.MGP14.Objects;
using OBDAVIO.SQL;

namespace OBDAVIO.Example
{
    /// <summary>
    /// Does Dynamics GP's part: calls the Alnonix V14 extensions, and reads a sales document through the libraries
    /// </summary>
    static class Program
    {
        static int Main(string[] Arguments)
        {
            Console.WriteLine("Alnonix V14 extensions {0}", new General().GP_GetVersionNo());

            string Command = (Arguments.Length > 0) ? Arguments[0] : "";
            // The counts include the command itself, so pricelist takes one more argument,
            // sopimport nine and salesdoc six; any other count falls through to the usage text.
            if (Command == "pricelist" && Arguments.Length == 2)
                return PriceList(Arguments[1]);
            if (Command == "sopimport" && Arguments.Length == 10)
                return SOPImport(Arguments);
            if (Command == "salesdoc" && Arguments.Length == 7)
                return SalesDoc(Arguments);

            Console.WriteLine("Usage: Example.exe pricelist FILE");
            Console.WriteLine("       Example.exe sopimport PO VENDOR BATCH ACCOUNT DATE COMPANY DSN USER PASSWORD");
            Console.WriteLine("       Example.exe salesdoc SERVER USER PASSWORD COMPANY SOPTYPE SOPNUMBER");
            // With no arguments the usage is plain help and exits 0; a command with the wrong
            // count, such as pricelist alone, or an unknown command exits 2.
            return (Command.Length == 0) ? 0 : 2;
        }

        private static int PriceList(string FileName)
        {
            ImportPriceLists PriceLists = new ImportPriceLists();
            if (!PriceLists.GP_ImportPriceLists(FileName))
            {
                Console.WriteLine(PriceLists.GP_GetErrorMessage());
                return 1;
            }

            // The loop stops at the first index for which GP_GetItemPriceLine returns false, and
            // the IPL_ properties are read right after each call that returned true.
            for (int i = 0; PriceLists.GP_GetItemPriceLine(i); i++)
            {
                Console.WriteLine(String.Format("Row {0}: item {1}, currency {2}, price level {3}, U of M {4}, price type {5}, to qty {6}, price {7}, based on {8}",
                    PriceLists.IPL_ExcelRowNumber, PriceLists.IPL_ItemNumber, PriceLists.IPL_CurrencyID, PriceLists.IPL_PriceLevel, PriceLists.IPL_UOfM,
                    PriceLists.IPL_PriceType, PriceLists.IPL_ToQty, PriceLists.IPL_Price, PriceLists.IPL_BaseOnUOfM));
            }
            Console.WriteLine(String.Format("{0} price lines", PriceLists.GP_NumberOfItemPriceLines()));
            return 0;
        }

        private static int SOPImport(string[] Arguments)
        {
            SOPImport Import = new SOPImport();
            if (!Import.GP_SOPImport(Arguments[1], Arguments[2], Arguments[3], Arguments[4], Arguments[5], Arguments[6], Arguments[7], Arguments[8], Arguments[9]))
            {
                Console.WriteLine(Import.GP_GetErrorMessage());
                return 1;
            }
            Console.WriteLine(String.Format("SOP number {0}", Import.GP_GetLastSOPNumber()));
            return 0;
        }

        private static int SalesDoc(string[] Arguments)
        {
            try
            {
                using (SqlConnection Connection = new SqlConnection(obdavioSQLConnection.CreateConnectionString(Arguments[1], Arguments[2], Arguments[3], "")))
                {
                    // Arguments[5] is the SOP type and must be numeric, or Convert.ToInt32 throws
                    // and the catch below returns 1, the same as a failed connection.
                    SalesDocument Document = new SalesDocument(Connection, Convert.ToInt32(Arguments[5]), Arguments[6], Arguments[4]);
                    Console.WriteLine(String.Format("Customer {0} {1}", Document.SalesDocHeader.CustomerNumber, Document.SalesDocHeader.CustomerName));
                    // A null line list is treated as empty, so a document without lines still
                    // prints its customer.
                    foreach (SalesDocumentLine Line in Document.SalesDocLines ?? new SalesDocumentLine[0])
                    {
                        Console.WriteLine(String.Format("  {0} x {1}", Line.ItemNumber, Line.Qty));
                    }
                }
                return 0;
            }
            catch (Exception Error)
            {
                Console.WriteLine(Error.Message);
                return 1;
            }
        }
    }
}
