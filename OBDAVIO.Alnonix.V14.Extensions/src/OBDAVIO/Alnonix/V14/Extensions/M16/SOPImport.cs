/*
 * Turns an existing purchase order into a Dynamics GP sales order through eConnect. GP_SOPImport
 * stores the connection details in the shared Globals members, then Process finds the site row for
 * the vendor and the PO header and builds an order header. Process then adds one order line for
 * each PO line returned by GetPOLines, serializes the transaction to eConnect XML and submits it.
 * Failures surface as a false return with the text in Globals.Error, read back through
 * GP_GetErrorMessage. GP_GetLastSOPNumber gives the order number allocated by the last run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Microsoft.Dynamics.GP.eConnect;
using Microsoft.Dynamics.GP.eConnect.Serialization;

namespace OBDAVIO.Alnonix.V14.Extensions.M16
{
    public class SOPImport
    {
        /// <summary>
        /// Set as soon as Process obtains a number, before lines are built or the order is
        /// submitted, so it can hold a value even when the import then fails. If a call fails
        /// before that point, it keeps the number from an earlier call, or null if none.
        /// </summary>
        private string sopNumber = null;

        /// <summary>
        /// Returns true only when Process runs to the end; any exception from setup or import is
        /// caught, turned into false and described in Globals.Error. Connection setup and the
        /// Globals values come first because the queries and eConnect calls read them.
        /// </summary>
        public bool GP_SOPImport(
            string pPONumber,
            string pVendorID,
            string pBatchNo,
            string pAccountNumber,
            string pUserDate,
            string pCompany,
            string pDSN,
            string pUserID,
            string pPassword)
        {
            bool lvReturn = false;
            try
            {
                Globals.GenerateSqlConnection(pCompany, pDSN, pUserID, pPassword);
                Globals.Company = pCompany;
                Globals.DSN = pDSN;
                Globals.UserID = pUserID;
                Globals.Password = pPassword;
                // Cleared so that a message left by an earlier call is not reported after a
                // successful one.
                Globals.Error = "";
                // Uses Windows integrated security against the server of Globals.SqlConnection,
                // with the company as catalog; pUserID and pPassword play no part in this string.
                // eConnect submission and number allocation both use it.
                Globals.EDIConnectionString =
                    string.Format("Integrated Security=SSPI;Initial Catalog={0};Data Source={1}", Globals.Company,
                        Globals.SqlConnection.DataSource);
                lvReturn = Process(pPONumber, pVendorID, pBatchNo, pAccountNumber, pUserDate);
            }
            catch (Exception ex)
            {
                Globals.Error = Globals.GetError(ex);
            }
            return lvReturn;
        }

        public string GP_GetLastSOPNumber()
        {
            return sopNumber;
        }

        public string GP_GetErrorMessage()
        {
            return Globals.Error;
        }

        private bool Process(string pPONumber, string pVendorID, string pBatchNo, string pAccountNumber,
            string pUserDate)
        {
            // The vendor's site row supplies the document ID, the location used on the header and
            // on every line, and the stock shortage option.
            DataRow drIST = GetISTSiteForVendorID(pVendorID);
            if (drIST == null)
                throw new ApplicationException(string.Format("Unable to locate IST details for Vendor ID {0}.",
                    pVendorID));

            DataRow drPO = GetPOHeader(pPONumber);
            if (drPO == null)
                throw new ApplicationException(string.Format("Unable to locate PO Number {0}.",
                    pPONumber));

            eConnectType eConnect = new eConnectType();
            SOPTransactionType SHTranType = new SOPTransactionType();

            taSopHdrIvcInsert hdr = new taSopHdrIvcInsert();
            hdr.SOPTYPE = (short) SopType.SOPOrder;
            hdr.DOCID = drIST["DOCID"].ToString().Trim();
            hdr.LOCNCODE = drIST["LOCNCODE"].ToString().Trim();
            hdr.DOCDATE = pUserDate;
            hdr.CSTPONBR = pPONumber;
            hdr.BACHNUMB = pBatchNo;
            hdr.SHIPMTHD = drPO["SHIPMTHD"].ToString().Trim();
            hdr.USER2ENT = Globals.UserID;

            // A header comment ID takes precedence; otherwise the four comment lines are copied
            // from POP10150 when a row exists, and if neither exists the header has no comment.
            if (drPO["COMMNTID"].ToString().Trim().Length > 0)
            {
                hdr.COMMNTID = drPO["COMMNTID"].ToString().Trim();
            }
            else
            {
                DataRow drPOComments = GetPOComments(pPONumber);
                if (drPOComments != null)
                {
                    hdr.COMMENT_1 = drPOComments["COMMENT_1"].ToString().Trim();
                    hdr.COMMENT_2 = drPOComments["COMMENT_2"].ToString().Trim();
                    hdr.COMMENT_3 = drPOComments["COMMENT_3"].ToString().Trim();
                    hdr.COMMENT_4 = drPOComments["COMMENT_4"].ToString().Trim();
                }
            }

            // Must come after SOPTYPE and DOCID are set, because the allocation uses both.
            GetNextSOPNumber(hdr);
            sopNumber = hdr.SOPNUMBE;

            // ReqShipDate
            if (UseRequiredDateAsReqShipDate())
                hdr.ReqShipDate = drPO["REQDATE"].ToString().Trim();
            else
                hdr.ReqShipDate = pUserDate;

            List<taSopLineIvcInsert_ItemsTaSopLineIvcInsert> lstSOPLines =
                new List<taSopLineIvcInsert_ItemsTaSopLineIvcInsert>();

            using (DataTable dtPOLines = GetPOLines(pPONumber))
            {
                // When no PO lines come back, no lines are added, the header customer stays unset
                // and line items are sent as null.
                if (dtPOLines != null && dtPOLines.Rows.Count != 0)
                    for (int iLine = 0; iLine < dtPOLines.Rows.Count; iLine++)
                    {
                        // Each PO line's own site is looked up only for its customer number; a
                        // missing site aborts the whole import with no order created.
                        DataRow drISTSite = GetISTSiteForSiteID(dtPOLines.Rows[iLine]["LOCNCODE"].ToString().Trim());
                        if (drISTSite == null)
                            throw new ApplicationException(string.Format("Unable to locate IST details for Site ID {0}.",
                                dtPOLines.Rows[iLine]["LOCNCODE"].ToString().Trim()));

                        // set header customer
                        if (iLine == 0)
                        {
                            // Later lines whose site differs carry their own customer on the line
                            // while the header keeps this first one.
                            hdr.CUSTNMBR = drISTSite["CUSTNMBR"].ToString().Trim();
                        }

                        taSopLineIvcInsert_ItemsTaSopLineIvcInsert Sop_ItemA =
                            new taSopLineIvcInsert_ItemsTaSopLineIvcInsert();

                        Sop_ItemA.SOPTYPE = (short) SopType.SOPOrder;
                        Sop_ItemA.SOPNUMBE = hdr.SOPNUMBE;
                        Sop_ItemA.CUSTNMBR = drISTSite["CUSTNMBR"].ToString().Trim();
                        Sop_ItemA.DOCID = hdr.DOCID;
                        Sop_ItemA.AutoAssignBin = 1;
                        Sop_ItemA.DOCDATE = hdr.DOCDATE;
                        Sop_ItemA.ITEMNMBR = dtPOLines.Rows[iLine]["ITEMNMBR"].ToString().Trim();
                        // The location comes from the vendor's site row, not from the PO line's
                        // own site.
                        Sop_ItemA.LOCNCODE = drIST["LOCNCODE"].ToString().Trim();
                        // Open quantity is ordered minus cancelled, e.g. 10 ordered and 3
                        // cancelled gives 7. Parsing follows the current culture and throws on
                        // text that is not a number.
                        Sop_ItemA.QUANTITY = decimal.Parse(dtPOLines.Rows[iLine]["QTYORDER"].ToString().Trim()) -
                                             decimal.Parse(dtPOLines.Rows[iLine]["QTYCANCE"].ToString().Trim());
                        Sop_ItemA.UNITCOST = decimal.Zero;
                        Sop_ItemA.ReqShipDate = hdr.ReqShipDate;
                        Sop_ItemA.UOFM = dtPOLines.Rows[iLine]["UOFM"].ToString().Trim();
                        Sop_ItemA.SHIPMTHD = dtPOLines.Rows[iLine]["SHIPMTHD"].ToString().Trim();
                        Sop_ItemA.CSLSINDX = pAccountNumber;
                        // The stored option is raised by one before use, so a stored 0 is sent as
                        // 1. An empty or null value makes short.Parse throw.
                        Sop_ItemA.QtyShrtOpt = short.Parse(drIST["obdavioFLDL_IST_StkShortOpt"].ToString());
                        Sop_ItemA.QtyShrtOpt++;

                        // Same precedence as the header: a line comment ID first, otherwise
                        // comment text from POP10550 keyed by the PO number and the line's ORD
                        // value.
                        if (dtPOLines.Rows[iLine]["COMMNTID"].ToString().Trim().Length > 0)
                        {
                            Sop_ItemA.COMMNTID = dtPOLines.Rows[iLine]["COMMNTID"].ToString().Trim();
                        }
                        else
                        {
                            DataRow drPOLineComments =
                                GetPOLineComments(pPONumber, int.Parse(dtPOLines.Rows[iLine]["ORD"].ToString().Trim()));
                            if (drPOLineComments != null)
                            {
                                Sop_ItemA.COMMENT_1 = drPOLineComments["COMMENT_1"].ToString().Trim();
                                Sop_ItemA.COMMENT_2 = drPOLineComments["COMMENT_2"].ToString().Trim();
                                Sop_ItemA.COMMENT_3 = drPOLineComments["COMMENT_3"].ToString().Trim();
                                Sop_ItemA.COMMENT_4 = drPOLineComments["COMMENT_4"].ToString().Trim();
                            }
                        }

                        lstSOPLines.Add(Sop_ItemA);
                    }
            }

            SHTranType.taSopHdrIvcInsert = hdr;
            // An empty list is sent as null instead of an empty array.
            if (lstSOPLines.Count > 0)
                SHTranType.taSopLineIvcInsert_Items = lstSOPLines.ToArray();
            else
                SHTranType.taSopLineIvcInsert_Items = null;

            // The document carries exactly this one sales transaction.
            eConnect.SOPTransactionType = new SOPTransactionType[] {SHTranType};

            // The eConnect document is serialized to a string in memory; nothing is written to
            // disk.
            XmlSerializer serializer = new XmlSerializer(typeof(eConnectType));

            StringBuilder strXML = new StringBuilder();
            StringWriter writer = new StringWriter(strXML);
            using (writer)
            {
                serializer.Serialize(writer, eConnect);
                writer.Close();
            }

            // Any error eConnect raises propagates to GP_SOPImport, so the true below is reached
            // only after the order was accepted.
            eConnectMethods fullXML = new eConnectMethods();
            using (fullXML)
            {
                fullXML.CreateTransactionEntity(Globals.EDIConnectionString, strXML.ToString());
            }

            return true;
        }

        /// <summary>
        /// Process treats a null row as an unknown PO number.
        /// </summary>
        private DataRow GetPOHeader(string pPONumber)
        {
            string lvSql = @"SELECT * FROM dbo.POP10100 WHERE PONUMBER = @piST_PONumber";

            List<SqlParameter> lvParams = new List<SqlParameter>();
            // With Size 17 set, a longer value is cut to 17 characters when sent.
            lvParams.Add(new SqlParameter("@piST_PONumber", SqlDbType.VarChar, 17));
            lvParams[lvParams.Count - 1].Value = pPONumber;

            return DataAccess.GetDataRow(lvSql, lvParams);
        }

        private DataRow GetPOComments(string pPONumber)
        {
            string lvSql =
                @"SELECT COMMENT_1, COMMENT_2, COMMENT_3, COMMENT_4 FROM dbo.POP10150 WHERE POPNUMBE = @piST_PONumber";

            List<SqlParameter> lvParams = new List<SqlParameter>();
            lvParams.Add(new SqlParameter("@piST_PONumber", SqlDbType.VarChar, 17));
            lvParams[lvParams.Count - 1].Value = pPONumber;

            return DataAccess.GetDataRow(lvSql, lvParams);
        }

        private DataTable GetPOLines(string pPONumber)
        {
            // Only lines with POLNESTA below 3 are returned, so other lines never become order
            // lines.
            string lvSql = @"SELECT * FROM dbo.POP10110 WHERE PONUMBER = @piST_PONumber AND POLNESTA < 3";

            List<SqlParameter> lvParams = new List<SqlParameter>();
            lvParams.Add(new SqlParameter("@piST_PONumber", SqlDbType.VarChar, 17));
            lvParams[lvParams.Count - 1].Value = pPONumber;

            return DataAccess.GetDataTable(lvSql, lvParams);
        }

        private DataRow GetPOLineComments(string pPONumber, int pPOLine)
        {
            // DOCTYPE is fixed at 1; only ORD varies between lines of the same PO.
            string lvSql =
                @"SELECT COMMENT_1, COMMENT_2, COMMENT_3, COMMENT_4 FROM dbo.POP10550 WHERE DOCTYPE = 1 AND POPNUMBE = @piST_PONumber AND ORD = @piIN_ORD";

            List<SqlParameter> lvParams = new List<SqlParameter>();
            lvParams.Add(new SqlParameter("@piST_PONumber", SqlDbType.VarChar, 17));
            lvParams[lvParams.Count - 1].Value = pPONumber;
            lvParams.Add(new SqlParameter("@piIN_ORD", SqlDbType.Int));
            lvParams[lvParams.Count - 1].Value = pPOLine;

            return DataAccess.GetDataRow(lvSql, lvParams);
        }

        /// <summary>
        /// Same site table as GetISTSiteForVendorID, but keyed by site ID; it is used per PO line
        /// to find the customer.
        /// </summary>
        private DataRow GetISTSiteForSiteID(string pSiteID)
        {
            string lvSql = @"SELECT * FROM dbo.obdavioSOPTB00029_IST_Sites WHERE LOCNCODE = @piST_SiteID";

            List<SqlParameter> lvParams = new List<SqlParameter>();
            lvParams.Add(new SqlParameter("@piST_SiteID", SqlDbType.VarChar, 10));
            lvParams[lvParams.Count - 1].Value = pSiteID;

            return DataAccess.GetDataRow(lvSql, lvParams);
        }

        private DataRow GetISTSiteForVendorID(string pVendorID)
        {
            string lvSql = @"SELECT * FROM dbo.obdavioSOPTB00029_IST_Sites WHERE VENDORID = @piST_VendorID";

            List<SqlParameter> lvParams = new List<SqlParameter>();
            lvParams.Add(new SqlParameter("@piST_VendorID", SqlDbType.VarChar, 15));
            lvParams[lvParams.Count - 1].Value = pVendorID;

            return DataAccess.GetDataRow(lvSql, lvParams);
        }

        /// <summary>
        /// Allocates the next number for the header's DOCID and SOPTYPE with the Increment option
        /// and writes it into the header. A failure is rethrown naming both values, with the
        /// original exception kept as the inner one.
        /// </summary>
        private void GetNextSOPNumber(taSopHdrIvcInsert pSOPHeader)
        {
            GetNextDocNumbers nextNumbers = new GetNextDocNumbers();

            using (nextNumbers)
            {
                try
                {
                    pSOPHeader.SOPNUMBE = nextNumbers.GetNextSOPNumber(IncrementDecrement.Increment, pSOPHeader.DOCID,
                        (SopType) pSOPHeader.SOPTYPE, Globals.EDIConnectionString);
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(
                        string.Format("Unable to retrieve next document number, SOPTYPE: {0} DOCID: {1}",
                            pSOPHeader.SOPTYPE, pSOPHeader.DOCID), ex);
                }
            }
        }

        /// <summary>
        /// True when at least one parameter row matches the fixed project, parameter and value; the
        /// query takes no parameters, so the list stays empty.
        /// </summary>
        private bool UseRequiredDateAsReqShipDate()
        {
            string lvSql =
                @"SELECT 1 FROM obdavioSYTB00001_TNPAR WHERE obdavioFLST_ProjectID = '00029' AND obdavioFLST_ParameterID = 'SOPImportDateOption' AND IntegerValue = 1";

            List<SqlParameter> lvParams = new List<SqlParameter>();
            DataRow drRead = DataAccess.GetDataRow(lvSql, lvParams);
            if (drRead == null)
                return false;
            else
                return true;
        }
    }
}
