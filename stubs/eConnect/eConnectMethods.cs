// Stand-in for eConnect (Microsoft.Dynamics.GP.eConnect), part of Microsoft Dynamics GP and not to be had here.
// eConnect writes documents into GP's company database, which isn't here either: CreateTransactionEntity reads the
// document back from its XML, rejects one that doesn't parse or holds no transaction, and writes nowhere.
// GetNextSOPNumber gives each document ID its own rising number, kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Dynamics.GP.eConnect.Serialization;

namespace Microsoft.Dynamics.GP.eConnect
{
    public enum IncrementDecrement
    {
        Increment = 1
    }

    /// <summary>
    /// GP's SOP document types
    /// </summary>
    public enum SopType
    {
        SOPQuote = 1,
        SOPOrder = 2,
        SOPInvoice = 3,
        SOPReturn = 4,
        SOPBackOrder = 5,
        SOPFulfillmentOrder = 6
    }

    public class eConnectMethods : IDisposable
    {
        /// <summary>
        /// Takes an eConnect document; returns true once it is read
        /// </summary>
        public bool CreateTransactionEntity(string ConnectionString, string Xml)
        {
            eConnectType Document;
            try
            {
                Document = (eConnectType)new XmlSerializer(typeof(eConnectType)).Deserialize(new StringReader(Xml));
            }
            catch (InvalidOperationException e)
            {
                throw new ApplicationException(String.Format("The eConnect document could not be read: {0}", e.Message), e);
            }

            if (Document.SOPTransactionType == null || Document.SOPTransactionType.Length == 0)
                throw new ApplicationException("The eConnect document holds no transaction");

            return true;
        }

        public void Dispose()
        {
        }
    }

    public class GetNextDocNumbers : IDisposable
    {
        private static Dictionary<string, int> _lastNumbers = new Dictionary<string, int>();

        /// <summary>
        /// Returns the next SOP number of the document ID
        /// </summary>
        public string GetNextSOPNumber(IncrementDecrement IncrementDecrement, string DocumentID, SopType SopType, string ConnectionString)
        {
            lock (_lastNumbers)
            {
                int Last;
                _lastNumbers.TryGetValue(DocumentID, out Last);
                _lastNumbers[DocumentID] = Last + 1;
                return String.Format("{0}{1:00000000}", DocumentID, Last + 1);
            }
        }

        public void Dispose()
        {
        }
    }
}
