/*
 * Base for operation outcomes, exposing success, connection state, error text and record count,
 * and converting them to and from XML. ToXml writes only the fields that matter for the outcome,
 * and FromXml rebuilds the matching subclass from them: the shared OKResult, a DataOKResult, a
 * NotConnectedResult or a FailedResult. An implicit bool conversion lets a result be tested
 * directly in a condition.
 */
using System;
using System.Xml;
using GalvoMex.DataAccess;
using GalvoMex.Properties;

namespace GalvoMex
{
    public abstract class Result
    {
        private const string ROOT_NODE_NAME = "Result";
        private const string ELEMENT_OK = "Ok";
        private const string ELEMENT_NOTCONNECTED = "NotConnected";
        private const string ELEMENT_RECORDS_AFFECTED = "RecordsAffected";
        private const string ELEMENT_ERROR = "Error";

        #region Properties

        public static OKResult OKResult
        {
            get
            {
                return OKResult.Instance;
            }
        }

        public abstract bool IsOk { get; }

        public abstract bool NotConnected { get; }

        public abstract string Error { get; }

        public int RecordsAffected { get; private set; }

        public bool HasRecordsAffected
        {
            get
            {
                // A zero or negative count both read as no records.
                return RecordsAffected > 0;
            }
        }

        public bool IsFailed
        {
            get
            {
                return (!IsOk);
            }
        }

        #endregion

        #region Initialization

        protected Result(int recordsAffected)
        {
            RecordsAffected = recordsAffected;
        }

        #endregion

        public static implicit operator bool(Result instance)
        {
            // A null result counts as failure rather than throwing.
            return (instance != null && instance.IsOk);
        }

        public void ToXml(XmlNode resultNode)
        {
            if (resultNode == null)
            {
                throw new ArgumentNullException(Strings.ARGUMENT_NULL__RESULT_NODE);
            }

            XmlOperations.SetBoolNodeValue(resultNode, ELEMENT_OK, IsOk);

            // Success writes RecordsAffected only when positive; failure writes Error and
            // NotConnected instead, so a document never carries both.
            if (IsOk)
            {
                if (RecordsAffected > 0) { XmlOperations.SetIntNodeValue(resultNode, ELEMENT_RECORDS_AFFECTED, RecordsAffected); }
            }
            else
            {
                XmlOperations.SetNodeValue(resultNode, ELEMENT_ERROR, Error);
                XmlOperations.SetBoolNodeValue(resultNode, ELEMENT_NOTCONNECTED, NotConnected);
            }
        }

        public XmlDocument ToXml()
        {
            XmlDocument document = XmlOperations.CreateDocument(String.Format(Strings.XMLDOCUMENT__RESULT, ROOT_NODE_NAME));
            ToXml(document.DocumentElement);
            return document;
        }

        public static Result FromXml(XmlNode resultNode)
        {
            if (resultNode == null)
            {
                throw new ArgumentNullException(Strings.ARGUMENT_NULL__RESULT_NODE);
            }

            // A missing Ok element reads as false, so the node is treated as a failure.
            bool isOk = XmlOperations.GetBoolNodeValue(resultNode, ELEMENT_OK, false);

            if (isOk)
            {
                int recordsAffected = XmlOperations.GetIntNodeValue(resultNode, ELEMENT_RECORDS_AFFECTED, 0);
                // A zero or absent count maps back to the shared OKResult instance.
                return (recordsAffected > 0 ? new DataOKResult(recordsAffected) : OKResult);
            }

            bool notConnected = XmlOperations.GetBoolNodeValue(resultNode, ELEMENT_NOTCONNECTED, false);
            string error = XmlOperations.GetNodeValue(resultNode, ELEMENT_ERROR, string.Empty);
            // No exception is written, so a round-tripped failure keeps only its message and
            // connection flag; a default NotConnectedResult comes back as a NotConnectedResult
            // with message "Not connected".
            return notConnected ? new NotConnectedResult(error) : new FailedResult(error);
        }

        public static Result FromXml(XmlDocument document)
        {
            if (document == null)
            {
                throw new ArgumentNullException(Strings.ARGUMENT_NULL__DOCUMENT);
            }

            Result result = FromXml(document.DocumentElement);

            return result;
        }
    }
}
