// Stand-in for eConnect's document classes (Microsoft.Dynamics.GP.eConnect.Serialization), part of Microsoft
// Dynamics GP and not to be had here: the fields SOPImport sets, serialized as XML.
using System;
using System.Xml.Serialization;

namespace Microsoft.Dynamics.GP.eConnect.Serialization
{
    [Serializable]
    public class eConnectType
    {
        [XmlElement("SOPTransactionType")]
        public SOPTransactionType[] SOPTransactionType;
    }

    [Serializable]
    public class SOPTransactionType
    {
        [XmlArrayItem("taSopLineIvcInsert", IsNullable = false)]
        public taSopLineIvcInsert_ItemsTaSopLineIvcInsert[] taSopLineIvcInsert_Items;

        public taSopHdrIvcInsert taSopHdrIvcInsert;
    }

    [Serializable]
    public class taSopHdrIvcInsert
    {
        public short SOPTYPE;
        public string DOCID;
        public string SOPNUMBE;
        public string LOCNCODE;
        public string DOCDATE;
        public string CUSTNMBR;
        public string CSTPONBR;
        public string BACHNUMB;
        public string SHIPMTHD;
        public string ReqShipDate;
        public string USER2ENT;
        public string COMMNTID;
        public string COMMENT_1;
        public string COMMENT_2;
        public string COMMENT_3;
        public string COMMENT_4;
    }

    [Serializable]
    public class taSopLineIvcInsert_ItemsTaSopLineIvcInsert
    {
        public short SOPTYPE;
        public string SOPNUMBE;
        public string CUSTNMBR;
        public string DOCID;
        public string DOCDATE;
        public string LOCNCODE;
        public string ITEMNMBR;
        public short AutoAssignBin;
        public decimal UNITCOST;
        public decimal QUANTITY;
        public string UOFM;
        public string ReqShipDate;
        public string SHIPMTHD;
        public string CSLSINDX;
        public short QtyShrtOpt;
        public string COMMNTID;
        public string COMMENT_1;
        public string COMMENT_2;
        public string COMMENT_3;
        public string COMMENT_4;
    }
}
