/*
 * Reads one sales document header and its lines from SQL Server into plain objects with public
 * fields. RetrieveHeader chooses between two tables by the Historical flag, fills a DataTable with
 * the rows that match the type and number, and copies the first row column by column into a new
 * header. RetrieveLinesForHeader uses the same type, number, table choice and optional database
 * switch, but streams rows through a data reader and builds one SalesDocumentLine per row. Both
 * methods open and close the connection they are given, so it must be closed when either is
 * called. Some columns are read only when Historical is false, so those fields keep their defaults
 * for historical reads.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace OBDAVIO.MGP14.Objects
{
    /// <summary>
    /// A flat record of a header row: each public field is filled from one column by
    /// RetrieveHeader, and its static methods are the only loaders shown for it or its lines.
    /// </summary>
    public class SalesDocumentHeader
    {
        /// <summary>
        /// Copied from the caller's argument, not from the row, so it keeps whatever padding or
        /// case the caller passed, and stays null if null was passed.
        /// </summary>
        public string SOPNumber;
        /// <summary>
        /// Integer columns are read by parsing the value's text, so a database null (empty text)
        /// makes RetrieveHeader throw a FormatException rather than leave 0 here.
        /// </summary>
        public int OriginalType;
        public string OriginalNumber;
        public string DocumentID;
        /// <summary>
        /// DateTime fields are filled by a direct cast, so a database null in a date column throws
        /// InvalidCastException; when no row is found they stay at DateTime.MinValue.
        /// </summary>
        public DateTime DocumentDate;
        public DateTime GLPostingDate;
        public DateTime QuoteDate;
        public DateTime QuoteExpiryDate;
        public DateTime OrderDate;
        public DateTime InvoiceDate;
        public DateTime BackOrderDate;
        public DateTime ReturnDate;
        public DateTime RequestedShipDate;
        public DateTime FulfillmentDate;
        public DateTime ActualShipDate;
        public DateTime DiscountDate;
        public DateTime DueDate;
        /// <summary>
        /// Boolean fields are true for any column value whose text is not exactly "0", so 1 gives
        /// true and 0 gives false.
        /// </summary>
        public bool Repeating;
        public int TRXFrequency;
        public int TimesRepeated;
        public int TimesToRepeat;
        public int DaysToIncrement;
        public DateTime DateLastRepeated;
        public string DestBatch1;
        public string DestBatch2;
        public string UseDocumentID1;
        public string UseDocumentID2;
        public decimal DiscountAvailableFreight;
        public decimal OriginatingDiscountAvailableFreight;
        public decimal DiscountAvailableMisc;
        public decimal OriginatingDiscountAvailableMisc;
        public decimal DiscountAvailableAmount;
        public decimal OriginatingDiscountAvailableAmount;
        public decimal DiscountReturned;
        public decimal OriginatingDiscountReturned;
        public decimal DiscountTakenAmount;
        public decimal OriginatingDiscountTakenAmount;
        /// <summary>
        /// Declared as decimal but filled through int.Parse, so the column text must be a whole
        /// number such as "250", which is then widened to 250m.
        /// </summary>
        public decimal DiscountPercentAmount;
        public decimal DiscountDollarAmount;
        public decimal OriginatingDiscountDollarAmount;
        public decimal DiscountAvailableTaken;
        public decimal OriginatingDiscountAvailableTaken;
        public string PaymentTermsID;
        public string PriceLevel;
        public string LocationCode;
        public string BatchSource;
        public string BatchNumber;
        public string CustomerNumber;
        public string CustomerName;
        public string CustomerPONumber;
        public bool Prospect;
        public int MasterNumber;
        public string PackingSlipNumber;
        public string PickingTicketNumber;
        public decimal MarkDownAmount;
        public decimal OriginatingMarkDownAmount;
        public string PrimaryBillToAddress;
        public string PrimaryShipToAddress;
        public string ContactPerson;
        public string ShipToName;
        public string Address1;
        public string Address2;
        public string Address3;
        public string City;
        public string State;
        public string ZipCode;
        public string CountryCode;
        public string Country;
        public string PhoneNumber1;
        public string PhoneNumber2;
        public string PhoneNumber3;
        public string FaxNumber;
        public int CommissionAppliedTo;
        public decimal CommissionAmount;
        public decimal OriginatingCommissionAmount;
        public decimal CommissionSalesAmount;
        public decimal OriginatingCommissionSalesAmount;
        public decimal NonCommissionedAmount;
        public decimal OriginatingNonCommissionedAmount;
        public string ShippingMethod;
        public decimal TradeDiscountAmount;
        public decimal OriginatingTradeDiscountAmount;
        /// <summary>
        /// Filled through int.Parse, so a column text with a decimal point would throw a
        /// FormatException instead of being truncated.
        /// </summary>
        public int TradeDiscountPercent;
        public decimal Subtotal;
        public decimal OriginatingSubtotal;
        public decimal RemainingSubtotal;
        public decimal OriginatingRemainingSubTotal;
        public decimal ExtendedCost;
        public decimal OriginatingExtendedCost;
        public decimal FreightAmount;
        public decimal OriginatingFreightAmount;
        public decimal MiscAmount;
        public decimal OriginatingMiscAmount;
        public bool TaxEngineCalled;
        public string TaxExempt1;
        public string TaxExempt2;
        public string TaxRegistrationNumber;
        public string TaxScheduleID;
        public int TaxScheduleSource;
        public bool BasedOnInvoiceTotal;
        public string FreightScheduleID;
        public decimal FreightTaxAmount;
        public decimal OriginatingFreightTaxAmount;
        public int FreightTaxable;
        public string MiscScheduleID;
        public decimal MiscTaxAmount;
        public decimal OriginatingMiscTaxAmount;
        public int MiscTaxable;
        public decimal BackoutFreightAmount;
        public decimal OriginatingBackoutFreightAmount;
        public decimal BackoutMiscAmount;
        public decimal OriginatingBackoutMiscAmount;
        public decimal BackoutTaxAmount;
        public decimal OriginatingBackoutTaxAmount;
        public decimal TaxableTaxAmount;
        public decimal OriginatingTaxableTaxAmount;
        public decimal TaxAmount;
        public decimal OriginatingTaxAmount;
        public bool ECTransaction;
        public decimal DocumentAmount;
        public decimal OriginatingDocumentAmount;
        public decimal PaymentReceived;
        public decimal OriginatingPaymentReceived;
        public decimal DepositReceived;
        public decimal OriginatingDepositReceived;
        public decimal CODAmount;
        public decimal OriginatingCODAmount;
        public decimal AccountAmount;
        public decimal OriginatingAccountAmount;
        public string SalesTerritory;
        public string SalesPersonID;
        public string UPSZone;
        public int TimesPrinted;
        public int PostingStatus;
        public int VoidStatus;
        public int AllocateBy;
        /// <summary>
        /// Kept as decimal and copied by a direct cast, so the column must come back as a boxed
        /// decimal for the cast to succeed.
        /// </summary>
        public decimal NoteIndex;
        public string CurrencyID;
        public int CurrencyIndex;
        public string RateTypeID;
        public string ExchangeTableID;
        public decimal ExchangeRate;
        public decimal DenominationExchangeRate;
        public DateTime ExchangeDate;
        public DateTime ExchangeTime;
        public int RateCalculationMethod;
        public int MCTransactionState;
        public string TRXSource;
        /// <summary>
        /// Byte array fields hold the column value as returned by the cast; a database null here
        /// throws InvalidCastException.
        /// </summary>
        public byte[] SOPHDRErrors1;
        public byte[] SOPHDRErrors2;
        public byte[] SOPLineErrors;
        public byte[] SOPHDRFlags;
        /// <summary>
        /// Read only when Historical is false; after a historical read it stays null.
        /// </summary>
        public byte[] SOPMCPostingErrorMessage;
        public string CommentID;
        public string Reference;
        public DateTime PostedDate;
        public string PostedUserID;
        public string UserToEnter;
        public DateTime CreatedDate;
        public DateTime ModifiedDate;
        public DateTime TaxDate;
        public bool ApplyWithholding;
        public decimal WithHoldingAmount;
        public bool ShippingDocument;
        public bool Correction;
        public bool Simplified;
        /// <summary>
        /// Read only for non-historical reads, so it is false after a historical read whatever the
        /// data holds.
        /// </summary>
        public bool CorrectionToNonExistingTRN;
        public string DocumentNumberCorrected;
        public int SequenceNumberCorrected;
        public DateTime SaleDate;
        /// <summary>
        /// Filled only when Historical is false; null otherwise.
        /// </summary>
        public byte[] SOPHDRErrors3;
        public bool ExceptionalDemand;
        public int Flags;
        /// <summary>
        /// This and the next four fields are filled only when Historical is false, so a historical
        /// read leaves them at 0, 0, null, 0 and null.
        /// </summary>
        public decimal BackoutTradeDiscountAmount;
        public decimal OriginatingBackoutTradeDiscountAmount;
        public string GPSFOIntegrationID;
        public int IntegrationSource;
        public string IntegrationID;
        public int SOPStatus;
        public bool ShipCompleteDocument;
        public bool DirectDebit;
        public int WorkFlowApprovalStatusCreditLimit;
        public int WorkFlowPriorityCreditLimit;
        public int WorkFlowApprovalStatusQuote;
        public int WorkFlowPriorityQuote;
        /// <summary>
        /// Passes a null Company, so the query runs against whatever database the connection string
        /// selects.
        /// </summary>
        public static SalesDocumentHeader RetrieveHeader(int SOPType, string SOPNumber, SqlConnection Connection, bool Historical)
        {
            return RetrieveHeader(SOPType, SOPNumber, Connection, null, Historical);
        }
        /// <summary>
        /// Always returns a new header, even when nothing matches: then only SOPType and SOPNumber
        /// are set and every other field keeps its default. The connection must be closed on entry,
        /// because it is opened here and SqlConnection.Open throws InvalidOperationException on an
        /// already open connection; it is closed again before the row is copied.
        /// </summary>
        public static SalesDocumentHeader RetrieveHeader(int SOPType, string SOPNumber, SqlConnection Connection, string Company, bool Historical)
        {
            SalesDocumentHeader header = new SalesDocumentHeader();
            header.SOPType = SOPType;
            header.SOPNumber = SOPNumber;
            SqlCommand cmd = null;
            // Historical picks the table the same way RetrieveLinesForHeader does; the rest of the
            // query and both parameters are the same for either table.
            if (Historical)
                cmd = new SqlCommand("Select * from SOP30200 where SOPTYPE = @SOPTYPE and SOPNUMBE = @SOPNUMBE");
            else
                cmd = new SqlCommand("Select * from SOP10100 where SOPTYPE = @SOPTYPE and SOPNUMBE = @SOPNUMBE");
            cmd.CommandType = CommandType.Text;
            cmd.Parameters.AddWithValue("@SOPTYPE", SOPType);
            // A null number is sent as an empty string parameter, so it matches only rows whose
            // number equals the empty string, while the header still keeps the null passed in.
            cmd.Parameters.AddWithValue("@SOPNUMBE", SOPNumber ?? string.Empty);
            cmd.Connection = Connection;
            DataRow row = null;
            DataTable dt = new DataTable();
            SqlDataAdapter da = null;
            using (dt)
            {                
                using (cmd)
                {
                    cmd.Connection = Connection;
                    // The connection is opened here rather than left to the adapter, because
                    // ChangeDatabase below needs an open connection.
                    Connection.Open();
                    // The finally makes sure the connection is closed even if ChangeDatabase or
                    // Fill throws, so a failed call leaves it ready for the next Open.
                    try
                    {
                        // With a Company name the session switches to that database before the
                        // query runs; the table names in the query are unqualified, so they
                        // resolve in that database.
                        if (Company != null)
                            Connection.ChangeDatabase(Company);
                        da = new SqlDataAdapter(cmd);
                        using (da)
                        {
                            // Because the connection is already open, Fill runs the query on it
                            // and leaves it open; the finally below closes it.
                            da.Fill(dt);
                        }
                        // Only the first row is used; if several rows share the type and number,
                        // the rest are ignored, and with zero rows row stays null.
                        if (dt != null && dt.Rows.Count > 0)
                            row = dt.Rows[0];
                    }
                    finally
                    {
                        Connection.Close();
                    }
                }
            }
            // All copying is skipped when no row was found, which is how a missing document ends
            // up as a header with default fields.
            if (row != null)
            {
                // Parsing the text works whether the column comes back as a short, an int or a
                // byte, because each prints as a plain integer; a database null prints as "" and
                // makes int.Parse throw.
                header.OriginalType = int.Parse(row["ORIGTYPE"].ToString());
                // String columns are trimmed, so a padded value such as "STDINV   " is stored as
                // "STDINV"; a database null becomes "".
                header.OriginalNumber = row["ORIGNUMB"].ToString().Trim();
                header.DocumentID = row["DOCID"].ToString().Trim();
                header.DocumentDate = (DateTime)row["DOCDATE"];
                header.GLPostingDate = (DateTime)row["GLPOSTDT"];
                header.QuoteDate = (DateTime)row["QUOTEDAT"];
                header.QuoteExpiryDate = (DateTime)row["QUOEXPDA"];
                header.OrderDate = (DateTime)row["ORDRDATE"];
                header.InvoiceDate = (DateTime)row["INVODATE"];
                header.BackOrderDate = (DateTime)row["BACKDATE"];
                header.ReturnDate = (DateTime)row["RETUDATE"];
                header.RequestedShipDate = (DateTime)row["ReqShipDate"];
                header.FulfillmentDate = (DateTime)row["FUFILDAT"];
                header.ActualShipDate = (DateTime)row["ACTLSHIP"];
                header.DiscountDate = (DateTime)row["DISCDATE"];
                header.DueDate = (DateTime)row["DUEDATE"];
                // The text is compared without trimming, so only the exact text "0" gives false;
                // any other value, a database null included, gives true.
                header.Repeating = (row["REPTING"].ToString() == "0" ? false : true);
                header.TRXFrequency = int.Parse(row["TRXFREQU"].ToString());
                header.TimesRepeated = int.Parse(row["TIMEREPD"].ToString());
                header.TimesToRepeat = int.Parse(row["TIMETREP"].ToString());
                header.DaysToIncrement = int.Parse(row["DYSTINCR"].ToString());
                header.DateLastRepeated = (DateTime)row["DTLSTREP"];
                header.DestBatch1 = row["DSTBTCH1"].ToString().Trim();
                header.DestBatch2 = row["DSTBTCH2"].ToString().Trim();
                header.UseDocumentID1 = row["USDOCID1"].ToString().Trim();
                header.UseDocumentID2 = row["USDOCID2"].ToString().Trim();
                header.DiscountAvailableFreight = (decimal)row["DISCFRGT"];
                header.OriginatingDiscountAvailableFreight = (decimal)row["ORDAVFRT"];
                header.DiscountAvailableMisc = (decimal)row["DISCMISC"];
                header.OriginatingDiscountAvailableMisc = (decimal)row["ORDAVMSC"];
                header.DiscountAvailableAmount = (decimal)row["DISAVAMT"];
                header.OriginatingDiscountAvailableAmount = (decimal)row["ORDAVAMT"];
                header.DiscountReturned = (decimal)row["DISCRTND"];
                header.OriginatingDiscountReturned = (decimal)row["ORDISRTD"];
                header.DiscountTakenAmount = (decimal)row["DISTKNAM"];
                header.OriginatingDiscountTakenAmount = (decimal)row["ORDISTKN"];
                // The parsed int is widened to the decimal field; a value of 1000 in the column
                // gives 1000m.
                header.DiscountPercentAmount = int.Parse(row["DSCPCTAM"].ToString());
                header.DiscountDollarAmount = (decimal)row["DSCDLRAM"];
                header.OriginatingDiscountDollarAmount = (decimal)row["ORDDLRAT"];
                header.DiscountAvailableTaken = (decimal)row["DISAVTKN"];
                header.OriginatingDiscountAvailableTaken = (decimal)row["ORDATKN"];
                header.PaymentTermsID = row["PYMTRMID"].ToString().Trim();
                header.PriceLevel = row["PRCLEVEL"].ToString().Trim();
                header.LocationCode = row["LOCNCODE"].ToString().Trim();
                header.BatchSource = row["BCHSOURC"].ToString().Trim();
                header.BatchNumber = row["BACHNUMB"].ToString().Trim();
                header.CustomerNumber = row["CUSTNMBR"].ToString().Trim();
                header.CustomerName = row["CUSTNAME"].ToString().Trim();
                header.CustomerPONumber = row["CSTPONBR"].ToString().Trim();
                header.Prospect = (row["PROSPECT"].ToString() == "0" ? false : true);
                header.MasterNumber = int.Parse(row["MSTRNUMB"].ToString());
                header.PackingSlipNumber = row["PCKSLPNO"].ToString().Trim();
                header.PickingTicketNumber = row["PICTICNU"].ToString().Trim();
                header.MarkDownAmount = (decimal)row["MRKDNAMT"];
                header.OriginatingMarkDownAmount = (decimal)row["ORMRKDAM"];
                header.PrimaryBillToAddress = row["PRBTADCD"].ToString().Trim();
                header.PrimaryShipToAddress = row["PRSTADCD"].ToString().Trim();
                header.ContactPerson = row["CNTCPRSN"].ToString().Trim();
                header.ShipToName = row["ShipToName"].ToString().Trim();
                header.Address1 = row["ADDRESS1"].ToString().Trim();
                header.Address2 = row["ADDRESS2"].ToString().Trim();
                header.Address3 = row["ADDRESS3"].ToString().Trim();
                header.City = row["CITY"].ToString().Trim();
                header.State = row["STATE"].ToString().Trim();
                header.ZipCode = row["ZIPCODE"].ToString().Trim();
                header.CountryCode = row["CCode"].ToString().Trim();
                header.Country = row["COUNTRY"].ToString().Trim();
                header.PhoneNumber1 = row["PHNUMBR1"].ToString().Trim();
                header.PhoneNumber2 = row["PHNUMBR2"].ToString().Trim();
                header.PhoneNumber3 = row["PHONE3"].ToString().Trim();
                header.FaxNumber = row["FAXNUMBR"].ToString().Trim();
                header.CommissionAppliedTo = int.Parse(row["COMAPPTO"].ToString());
                header.CommissionAmount = (decimal)row["COMMAMNT"];
                header.OriginatingCommissionAmount = (decimal)row["OCOMMAMT"];
                header.CommissionSalesAmount = (decimal)row["CMMSLAMT"];
                header.OriginatingCommissionSalesAmount = (decimal)row["ORCOSAMT"];
                header.NonCommissionedAmount = (decimal)row["NCOMAMNT"];
                header.OriginatingNonCommissionedAmount = (decimal)row["ORNCMAMT"];
                header.ShippingMethod = row["SHIPMTHD"].ToString().Trim();
                header.TradeDiscountAmount = (decimal)row["TRDISAMT"];
                header.OriginatingTradeDiscountAmount = (decimal)row["ORTDISAM"];
                header.TradeDiscountPercent = int.Parse(row["TRDISPCT"].ToString());
                header.Subtotal = (decimal)row["SUBTOTAL"];
                header.OriginatingSubtotal = (decimal)row["ORSUBTOT"];
                header.RemainingSubtotal = (decimal)row["REMSUBTO"];
                header.OriginatingRemainingSubTotal = (decimal)row["OREMSUBT"];
                header.ExtendedCost = (decimal)row["EXTDCOST"];
                header.OriginatingExtendedCost = (decimal)row["OREXTCST"];
                header.FreightAmount = (decimal)row["FRTAMNT"];
                header.OriginatingFreightAmount = (decimal)row["ORFRTAMT"];
                header.MiscAmount = (decimal)row["MISCAMNT"];
                header.OriginatingMiscAmount = (decimal)row["ORMISCAMT"];
                header.TaxEngineCalled = (row["TXENGCLD"].ToString() == "0" ? false : true);
                header.TaxExempt1 = row["TAXEXMT1"].ToString().Trim();
                header.TaxExempt2 = row["TAXEXMT2"].ToString().Trim();
                header.TaxRegistrationNumber = row["TXRGNNUM"].ToString().Trim();
                header.TaxScheduleID = row["TAXSCHID"].ToString().Trim();
                header.TaxScheduleSource = int.Parse(row["TXSCHSRC"].ToString());
                header.BasedOnInvoiceTotal = (row["BSIVCTTL"].ToString() == "0" ? false : true);
                header.FreightScheduleID = row["FRTSCHID"].ToString().Trim();
                header.FreightTaxAmount = (decimal)row["FRTTXAMT"];
                header.OriginatingFreightTaxAmount = (decimal)row["ORFRTTAX"];
                header.FreightTaxable = int.Parse(row["FRGTTXBL"].ToString());
                header.MiscScheduleID = row["MSCSCHID"].ToString().Trim();
                header.MiscTaxAmount = (decimal)row["MSCTXAMT"];
                header.OriginatingMiscTaxAmount = (decimal)row["ORMSCTAX"];
                header.MiscTaxable = int.Parse(row["MISCTXBL"].ToString());
                header.BackoutFreightAmount = (decimal)row["BKTFRTAM"];
                header.OriginatingBackoutFreightAmount = (decimal)row["ORBKTFRT"];
                header.BackoutMiscAmount = (decimal)row["BKTMSCAM"];
                header.OriginatingBackoutMiscAmount = (decimal)row["ORBKTMSC"];
                header.BackoutTaxAmount = (decimal)row["BCKTXAMT"];
                header.OriginatingBackoutTaxAmount = (decimal)row["OBTAXAMT"];
                header.TaxableTaxAmount = (decimal)row["TXBTXAMT"];
                header.OriginatingTaxableTaxAmount = (decimal)row["OTAXTAMT"];
                header.TaxAmount = (decimal)row["TAXAMNT"];
                header.OriginatingTaxAmount = (decimal)row["ORTAXAMT"];
                header.ECTransaction = (row["ECTRX"].ToString() == "0" ? false : true);
                header.DocumentAmount = (decimal)row["DOCAMNT"];
                header.OriginatingDocumentAmount = (decimal)row["ORDOCAMT"];
                header.PaymentReceived = (decimal)row["PYMTRCVD"];
                header.OriginatingPaymentReceived = (decimal)row["ORPMTRVD"];
                header.DepositReceived = (decimal)row["DEPRECVD"];
                header.OriginatingDepositReceived = (decimal)row["ORDEPRVD"];
                header.CODAmount = (decimal)row["CODAMNT"];
                header.OriginatingCODAmount = (decimal)row["ORCODAMT"];
                header.AccountAmount = (decimal)row["ACCTAMNT"];
                header.OriginatingAccountAmount = (decimal)row["ORACTAMT"];
                header.SalesTerritory = row["SALSTERR"].ToString().Trim();
                header.SalesPersonID = row["SLPRSNID"].ToString().Trim();
                header.UPSZone = row["UPSZONE"].ToString().Trim();
                header.TimesPrinted = int.Parse(row["TIMESPRT"].ToString());
                header.PostingStatus = int.Parse(row["PSTGSTUS"].ToString());
                header.VoidStatus = int.Parse(row["VOIDSTTS"].ToString());
                header.AllocateBy = int.Parse(row["ALLOCABY"].ToString());
                header.NoteIndex = (decimal)row["NOTEINDX"];
                header.CurrencyID = row["CURNCYID"].ToString().Trim();
                header.CurrencyIndex = int.Parse(row["CURRNIDX"].ToString());
                header.RateTypeID = row["RATETPID"].ToString().Trim();
                header.ExchangeTableID = row["EXGTBLID"].ToString().Trim();
                header.ExchangeRate = (decimal)row["XCHGRATE"];
                header.DenominationExchangeRate = (decimal)row["DENXRATE"];
                header.ExchangeDate = (DateTime)row["EXCHDATE"];
                header.ExchangeTime = (DateTime)row["TIME1"];
                header.RateCalculationMethod = int.Parse(row["RTCLCMTD"].ToString());
                header.MCTransactionState = int.Parse(row["MCTRXSTT"].ToString());
                header.TRXSource = row["TRXSORCE"].ToString().Trim();
                // The error and flag columns are cast straight to byte arrays, so they must come
                // back as binary data.
                header.SOPHDRErrors1 = (byte[])row["SOPHDRE1"];
                header.SOPHDRErrors2 = (byte[])row["SOPHDRE2"];
                header.SOPLineErrors = (byte[])row["SOPLNERR"];
                header.SOPHDRFlags = (byte[])row["SOPHDRFL"];
                // This column is read only from the work table; for historical reads the field is
                // left null and the row is not asked for it.
                if (!Historical)
                    header.SOPMCPostingErrorMessage = (byte[])row["SOPMCERR"];
                header.CommentID = row["COMMNTID"].ToString().Trim();
                header.Reference = row["REFRENCE"].ToString().Trim();
                header.PostedDate = (DateTime)row["POSTEDDT"];
                header.PostedUserID = row["PTDUSRID"].ToString().Trim();
                header.UserToEnter = row["USER2ENT"].ToString().Trim();
                header.CreatedDate = (DateTime)row["CREATDDT"];
                header.ModifiedDate = (DateTime)row["MODIFDT"];
                header.TaxDate = (DateTime)row["Tax_Date"];
                // Same "0" test as the other flags: only the exact text "0" makes ApplyWithholding
                // false.
                header.ApplyWithholding = (row["APLYWITH"].ToString() == "0" ? false : true);
                header.WithHoldingAmount = (decimal)row["WITHHAMT"];
                header.ShippingDocument = (row["SHPPGDOC"].ToString() == "0" ? false : true);
                header.Correction = (row["CORRCTN"].ToString() == "0" ? false : true);
                header.Simplified = (row["SIMPLIFD"].ToString() == "0" ? false : true);
                // Another column read only when Historical is false; a historical header keeps
                // false here.
                if (!Historical)
                    header.CorrectionToNonExistingTRN = (row["CORRNXST"].ToString() == "0" ? false : true);
                // Unlike the other string columns this one is not trimmed, so any trailing spaces
                // in the stored value remain in the field.
                header.DocumentNumberCorrected = row["DOCNCORR"].ToString();
                header.SequenceNumberCorrected = int.Parse(row["SEQNCORR"].ToString());
                header.SaleDate = (DateTime)row["SALEDATE"];
                // Only the work table read fills the third error array; the historical path leaves
                // it null.
                if (!Historical)
                    header.SOPHDRErrors3 = (byte[])row["SOPHDRE3"];
                header.ExceptionalDemand = (row["EXCEPTIONALDEMAND"].ToString() == "0" ? false : true);
                header.Flags = int.Parse(row["Flags"].ToString());
                // These five columns are read together and only on the non-historical path, so a
                // historical header has zero amounts, a zero source and null integration IDs.
                if (!Historical)
                {
                    header.BackoutTradeDiscountAmount = (decimal)row["BackoutTradeDisc"];
                    header.OriginatingBackoutTradeDiscountAmount = (decimal)row["OrigBackoutTradeDisc"];
                    header.GPSFOIntegrationID = row["GPSFOINTEGRATIONID"].ToString().Trim();
                    header.IntegrationSource = int.Parse(row["INTEGRATIONSOURCE"].ToString());
                    header.IntegrationID = row["INTEGRATIONID"].ToString().Trim();
                }
                // Read on both paths, after the historical-only gaps, so the column order in this
                // method does not follow the optional blocks.
                header.SOPStatus = int.Parse(row["SOPSTATUS"].ToString());
                header.ShipCompleteDocument = (row["SHIPCOMPLETE"].ToString() == "0" ? false : true);
                header.DirectDebit = (row["DIRECTDEBIT"].ToString() == "0" ? false : true);
                header.WorkFlowApprovalStatusCreditLimit = int.Parse(row["WorkflowApprStatCreditLm"].ToString());
                header.WorkFlowPriorityCreditLimit = int.Parse(row["WorkflowPriorityCreditLm"].ToString());
                header.WorkFlowApprovalStatusQuote = int.Parse(row["WorkflowApprStatusQuote"].ToString());
                header.WorkFlowPriorityQuote = int.Parse(row["WorkflowPriorityQuote"].ToString());
            }
            // The caller gets the header either way; checking a field that was read from the row
            // is the only way to tell a found document from a missing one.
            return header;
        }
        /// <summary>
        /// Passes a null Company, so the lines come from the connection's default database.
        /// </summary>
        public static SalesDocumentLine[] RetrieveLinesForHeader(SqlConnection SQLConn, int SOPType, string SOPNumber, bool Historical)
        {
            return RetrieveLinesForHeader(SQLConn, SOPType, SOPNumber, null, Historical);
        }
        /// <summary>
        /// Returns the lines in the order the reader yields them; the query has no ORDER BY, so
        /// that order is whatever the server returns. Returns null, not an empty array, when no row
        /// matches. The connection must be closed on entry, since it is opened here, and on a
        /// normal return it is closed again.
        /// </summary>
        public static SalesDocumentLine[] RetrieveLinesForHeader(SqlConnection SQLConn, int SOPType, string SOPNumber, string Company, bool Historical)
        {
            SqlCommand cmd = null;
            // Same table choice rule as RetrieveHeader: the historical flag switches both queries
            // together, so a header and its lines are read from matching table sets when the same
            // flag is passed.
            if (Historical)
                cmd = new SqlCommand("Select * from SOP30300 where SOPTYPE = @SOPTYPE and SOPNUMBE = @SOPNUMBE");
            else
                cmd = new SqlCommand("Select * from SOP10200 where SOPTYPE = @SOPTYPE and SOPNUMBE = @SOPNUMBE");
            cmd.CommandType = CommandType.Text;
            cmd.Parameters.AddWithValue("@SOPTYPE", SOPType);
            // A null number becomes an empty string parameter, as in RetrieveHeader, while each
            // line keeps the null passed in.
            cmd.Parameters.AddWithValue("@SOPNUMBE", SOPNumber ?? string.Empty);
            cmd.Connection = SQLConn;
            SqlDataReader dr = null;
            System.Collections.Generic.List<SalesDocumentLine> lines = new System.Collections.Generic.List<SalesDocumentLine>();
            using (cmd)
            {
                // Opened before the try, so a failure in Open itself is not caught here and needs
                // no close.
                SQLConn.Open();
                try
                {
                    if (Company != null)
                        SQLConn.ChangeDatabase(Company);
                    // CommandBehavior.CloseConnection ties the connection to the reader: disposing
                    // or closing the reader also closes the connection.
                    dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                }
                catch
                {
                    // If ChangeDatabase or ExecuteReader fails there is no reader to close the
                    // connection, so it is closed here and the original exception is rethrown with
                    // its stack intact.
                    SQLConn.Close();
                    throw;
                }
                // Disposing the reader also closes the connection, so a conversion error partway
                // through the rows still leaves the connection closed.
                using (dr)
                {
                    while (dr.Read())
                    {
                        // A new line object is built for every row, and the lines already built
                        // are discarded if a later row fails to convert.
                        SalesDocumentLine newline = new SalesDocumentLine();
                        // SOPType and SOPNumber come from the arguments, not the row, so they
                        // match what the caller asked for exactly.
                        newline.SOPType = SOPType;
                        newline.SOPNumber = SOPNumber;
                        // A direct unboxing cast: the column must come back as a boxed Int32,
                        // since a short or long value here throws InvalidCastException instead of
                        // converting.
                        newline.LineItemSequence = (int)dr["LNITMSEQ"];
                        newline.ComponentItemSequence = (int)dr["CMPNTSEQ"];
                        newline.ItemNumber = dr["ITEMNMBR"].ToString().Trim();
                        newline.ItemDescription = dr["ITEMDESC"].ToString().Trim();
                        // Parsing text accepts any integer type the column comes back as; a
                        // database null (empty text) throws FormatException.
                        newline.NonInventory = int.Parse(dr["NONINVEN"].ToString());
                        newline.DropShip = int.Parse(dr["DROPSHIP"].ToString());
                        newline.UnitOfMeasure = dr["UOFM"].ToString().Trim();
                        newline.LocationCode = dr["LOCNCODE"].ToString().Trim();
                        newline.UnitCost = (decimal)dr["UNITCOST"];
                        newline.OriginatingUnitCost = (decimal)dr["ORUNTCST"];
                        newline.UnitPrice = (decimal)dr["UNITPRCE"];
                        newline.OriginatingUnitPrice = (decimal)dr["ORUNTPRC"];
                        newline.ExtendedPrice = (decimal)dr["XTNDPRCE"];
                        newline.OriginatingExtendedPrice = (decimal)dr["OXTNDPRC"];
                        newline.RemainingPrice = (decimal)dr["REMPRICE"];
                        newline.OriginatingRemainingPrice = (decimal)dr["OREPRICE"];
                        newline.ExtendedCost = (decimal)dr["EXTDCOST"];
                        newline.OriginatingExtendedCost = (decimal)dr["OREXTCST"];
                        newline.MarkdownAmount = (decimal)dr["MRKDNAMT"];
                        newline.OriginatingMarkdownAmount = (decimal)dr["ORMRKDAM"];
                        newline.MarkdownPercent = int.Parse(dr["MRKDNPCT"].ToString());
                        newline.MarkDownType = int.Parse(dr["MRKDNTYP"].ToString());
                        newline.InventoryIndex = int.Parse(dr["INVINDX"].ToString());
                        newline.CostOfSalesIndex = int.Parse(dr["CSLSINDX"].ToString());
                        newline.SalesIndex = int.Parse(dr["SLSINDX"].ToString());
                        newline.MarkdownIndex = int.Parse(dr["MKDNINDX"].ToString());
                        newline.ReturnsIndex = int.Parse(dr["RTNSINDX"].ToString());
                        newline.InUseIndex = int.Parse(dr["INUSINDX"].ToString());
                        newline.InServiceIndex = int.Parse(dr["INSRINDX"].ToString());
                        newline.DamagedIndex = int.Parse(dr["DMGDINDX"].ToString());
                        newline.ItemTaxScheduleID = dr["ITMTSHID"].ToString().Trim();
                        newline.IVItemTaxable = int.Parse(dr["IVITMTXB"].ToString());
                        newline.BackoutSalesAmount = (decimal)dr["BKTSLSAM"];
                        newline.OriginatingBackoutSalesAmount = (decimal)dr["ORBKTSLS"];
                        newline.TaxAmount = (decimal)dr["TAXAMNT"];
                        newline.OriginatingTaxAmount = (decimal)dr["ORTAXAMT"];
                        newline.TaxableTaxAmount = (decimal)dr["TXBTXAMT"];
                        newline.OriginatingTaxableTaxAmount = (decimal)dr["OTAXTAMT"];
                        // Unlike the header, line flags are trimmed before the "0" test, so a
                        // value such as " 0" still reads as false here.
                        newline.BasedOnInvoiceTotal = (dr["BSIVCTTL"].ToString().Trim() == "0" ? false : true);
                        newline.TradeDiscountAmount = (decimal)dr["TRDISAMT"];
                        newline.OriginatingTradeDiscountAmount = (decimal)dr["ORTDISAM"];
                        newline.DiscountAvailableSales = (decimal)dr["DISCSALE"];
                        newline.OriginatingDiscountAvailableSales = (decimal)dr["ORDAVSLS"];
                        // Quantities use direct decimal casts, so the columns must come back as
                        // boxed decimals; a database null throws.
                        newline.Qty = (decimal)dr["QUANTITY"];
                        newline.QtyAllocated = (decimal)dr["ATYALLOC"];
                        newline.QtyInService = (decimal)dr["QTYINSVC"];
                        newline.QtyInUse = (decimal)dr["QTYINUSE"];
                        newline.QtyDamaged = (decimal)dr["QTYDMGED"];
                        newline.QtyReturned = (decimal)dr["QTYRTRND"];
                        newline.QtyOnHand = (decimal)dr["QTYONHND"];
                        newline.QtyCancelled = (decimal)dr["QTYCANCE"];
                        newline.QtyCancelledOther = (decimal)dr["QTYCANOT"];
                        // Read only from the work table; historical lines keep 0 here.
                        if (!Historical)
                            newline.QtyOnPO = (decimal)dr["QTYONPO"];
                        newline.QtyOrdered = (decimal)dr["QTYORDER"];
                        newline.QtyPrevBackOrdered = (decimal)dr["QTYPRBAC"];
                        newline.QtyPrevBOOnOrder = (decimal)dr["QTYPRBOO"];
                        newline.QtyPrevInvoiced = (decimal)dr["QTYPRINV"];
                        newline.QtyPrevOrdered = (decimal)dr["QTYPRORD"];
                        newline.QtyPrevReceived = (decimal)dr["QTYPRVRECVD"];
                        newline.QtyReceived = (decimal)dr["QTYRECVD"];
                        newline.QtyRemaining = (decimal)dr["QTYREMAI"];
                        newline.QtyRemainingOnBO = (decimal)dr["QTYREMBO"];
                        newline.QtyToBackOrder = (decimal)dr["QTYTBAOR"];
                        newline.QtyToInvoice = (decimal)dr["QTYTOINV"];
                        newline.QtyToOrder = (decimal)dr["QTYTORDR"];
                        newline.QtyFulfilled = (decimal)dr["QTYFULFI"];
                        newline.QtySelected = (decimal)dr["QTYSLCTD"];
                        newline.QtyInBaseUofM = (decimal)dr["QTYBSUOM"];
                        newline.ExistingQtyAvailable = (decimal)dr["EXTQTYAL"];
                        newline.ExistingQtySelected = (decimal)dr["EXTQTYSEL"];
                        // Dates are cast directly, so a database null throws InvalidCastException.
                        newline.RequestedShipDate = (DateTime)dr["ReqShipDate"];
                        newline.FulfillmentDate = (DateTime)dr["FUFILDAT"];
                        newline.ActualShipDate = (DateTime)dr["ACTLSHIP"];
                        newline.ShippingMethod = dr["SHIPMTHD"].ToString().Trim();
                        newline.SalesTerritory = dr["SALSTERR"].ToString().Trim();
                        newline.SalesPersonId = dr["SLPRSNID"].ToString().Trim();
                        newline.PriceLevel = dr["PRCLEVEL"].ToString().Trim();
                        newline.CommentId = dr["COMMNTID"].ToString().Trim();
                        newline.BreakField1 = int.Parse(dr["BRKFLD1"].ToString());
                        newline.BreakField2 = int.Parse(dr["BRKFLD2"].ToString());
                        newline.BreakField3 = int.Parse(dr["BRKFLD3"].ToString());
                        newline.CurrencyIndex = int.Parse(dr["CURRNIDX"].ToString());
                        newline.TransactionSource = dr["TRXSORCE"].ToString().Trim();
                        // The line error column is cast straight to a byte array, as in the
                        // header.
                        newline.SOPLineErrors = (byte[])dr["SOPLNERR"];
                        newline.OriginalSequenceCorrected = int.Parse(dr["ORGSEQNM"].ToString());
                        newline.ItemCode = dr["ITEMCODE"].ToString().Trim();
                        newline.PurchasingStatus = int.Parse(dr["PURCHSTAT"].ToString());
                        newline.DecimalPlacesQty = int.Parse(dr["DECPLQTY"].ToString());
                        newline.DecimalPlacesCurrency = int.Parse(dr["DECPLCUR"].ToString());
                        newline.OriginatingDecimalPlacesCurrency = int.Parse(dr["ODECPLCU"].ToString());
                        // Both fields in this block are read only when Historical is false, so
                        // historical lines have QtyToShip 0 and TransferredToShippingDocument
                        // false.
                        if (!Historical)
                        {
                            newline.QtyToShip = (decimal)dr["QTYTOSHP"];
                            newline.TransferredToShippingDocument = (dr["XFRSHDOC"].ToString().Trim() == "0" ? false : true);
                        }
                        newline.ExceptionalDemand = (dr["EXCEPTIONALDEMAND"].ToString().Trim() == "0" ? false : true);
                        newline.TaxScheduleID = dr["TAXSCHID"].ToString().Trim();
                        // Kept as trimmed text here, while the header parses the same column name
                        // into an int.
                        newline.TaxScheduleSource = dr["TXSCHSRC"].ToString().Trim();
                        newline.PrimaryShipToAddress = dr["PRSTADCD"].ToString().Trim();
                        newline.ShipToName = dr["ShipToName"].ToString().Trim();
                        newline.ContactPerson = dr["CNTCPRSN"].ToString().Trim();
                        newline.Address1 = dr["ADDRESS1"].ToString().Trim();
                        newline.Address2 = dr["ADDRESS2"].ToString().Trim();
                        newline.Address3 = dr["ADDRESS3"].ToString().Trim();
                        newline.City = dr["CITY"].ToString().Trim();
                        newline.State = dr["STATE"].ToString().Trim();
                        newline.ZipCode = dr["ZIPCODE"].ToString().Trim();
                        newline.CountryCode = dr["CCode"].ToString().Trim();
                        newline.Country = dr["COUNTRY"].ToString().Trim();
                        newline.Phone1 = dr["PHONE1"].ToString().Trim();
                        newline.Phone2 = dr["PHONE2"].ToString().Trim();
                        newline.Phone3 = dr["PHONE3"].ToString().Trim();
                        newline.FaxNumber = dr["FAXNUMBR"].ToString().Trim();
                        newline.Flags = int.Parse(dr["Flags"].ToString());
                        // The same five integration and backout-discount columns the header reads
                        // only on the non-historical path are skipped here for historical lines
                        // too.
                        if (!Historical)
                        {
                            newline.BackoutTradeDiscountAmount = (decimal)dr["BackoutTradeDisc"];
                            newline.OriginatingBackoutTradeDiscountAmount = (decimal)dr["OrigBackoutTradeDisc"];
                            newline.GPSFOIntergrationID = dr["GPSFOINTEGRATIONID"].ToString().Trim();
                            newline.IntegrationSource = int.Parse(dr["INTEGRATIONSOURCE"].ToString());
                            newline.IntegrationID = dr["INTEGRATIONID"].ToString().Trim();
                        }
                        newline.ContractNumber = dr["CONTNBR"].ToString().Trim();
                        // The contract line sequence is cast to decimal, so the column must come
                        // back as a boxed decimal.
                        newline.ContractLineSequence = (decimal)dr["CONTLNSEQNBR"];
                        newline.ContractStartDate = (DateTime)dr["CONTSTARTDTE"];
                        newline.ContractEndDate = (DateTime)dr["CONTENDDTE"];
                        newline.ContractItemNumber = dr["CONTITEMNBR"].ToString().Trim();
                        newline.ContractSerialNumber = dr["CONTSERIALNBR"].ToString().Trim();
                        // Pick-print flags are read only for non-historical lines and stay false
                        // otherwise.
                        if (!Historical)
                        {
                            newline.BulkPickPrinted = (dr["BULKPICKPRNT"].ToString().Trim() == "0" ? false : true);
                            newline.IndividualPickPrinted = (dr["INDPICKPRNT"].ToString().Trim() == "0" ? false : true);
                        }
                        newline.IsLineIntraStat = (dr["ISLINEINTRA"].ToString().Trim() == "0" ? false : true);
                        // The bin and multiple-bin fields are likewise read only on the
                        // non-historical path, leaving null and false for historical lines.
                        if (!Historical)
                        {
                            newline.SOPFulfillmentBIN = dr["SOFULFILLMENTBIN"].ToString().Trim();
                            newline.MultipleBins = (dr["MULTIPLEBINS"].ToString().Trim() == "0" ? false : true);
                        }
                        lines.Add(newline);
                    }
                    // Closes the connection directly; disposing the reader when the using block
                    // ends would close it too because of CloseConnection.
                    SQLConn.Close();
                    // A document with no matching lines gives null rather than an empty array, so
                    // callers must check for null before using Length or looping.
                    if (lines.Count > 0)
                        return lines.ToArray();
                    return null;
                }
            }
        }
        /// <summary>
        /// Starts at 0 and is set only by RetrieveHeader from its argument; a header built any
        /// other way keeps 0 until set.
        /// </summary>
        public int SOPType = 0;
    }
}
