/*
 * Loads a sales document as one header plus its lines, fetching both through static
 * SalesDocumentHeader methods keyed by the same SOP type and number. The shorter constructors
 * chain to the fuller ones, supplying false for historical and null for company. The parameterless
 * constructor leaves both fields null.
 */
#region ImportsAndNamespaces

using System.Data.SqlClient;

#endregion

namespace OBDAVIO.MGP14.Objects {
    public class SalesDocument {
        public SalesDocumentHeader SalesDocHeader = null;
        public SalesDocumentLine[] SalesDocLines = null;

        public SalesDocument() {
        }

        public SalesDocument(SqlConnection SqlConn, int SOPType, string SOPNumber) : this(SqlConn, SOPType, SOPNumber, false) {
        }

        public SalesDocument(SqlConnection SqlConn, int SOPType, string SOPNumber, string Company) : this(SqlConn, SOPType, SOPNumber, Company, false) {
        }

        public SalesDocument(SqlConnection SqlConn, int SOPType, string SOPNumber, bool Historical) {
            SalesDocHeader = SalesDocumentHeader.RetrieveHeader(SOPType, SOPNumber, SqlConn, null, Historical);
            // Lines are retrieved with the same key, company and historical flag as the header, so
            // both parts describe one document.
            SalesDocLines = SalesDocumentHeader.RetrieveLinesForHeader(SqlConn, SOPType, SOPNumber, null, Historical);
        }

        public SalesDocument(SqlConnection SqlConn, int SOPType, string SOPNumber, string Company, bool Historical) {
            SalesDocHeader = SalesDocumentHeader.RetrieveHeader(SOPType, SOPNumber, SqlConn, Company, Historical);
            SalesDocLines = SalesDocumentHeader.RetrieveLinesForHeader(SqlConn, SOPType, SOPNumber, Company, Historical);
        }
    }
}
