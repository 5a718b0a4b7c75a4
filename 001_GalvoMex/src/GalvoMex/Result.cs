using System;
using System.Xml;
using GalvoMex.DataAccess; 

namespace GalvoMex
{
    /// <summary>
    /// Base for operation outcomes; IsOk and NotConnected together pick the concrete type when a
    /// result is read back from XML.
    /// </summary>
    public abstract class Result
    {
        #region XmlSerialization

        private const string ROOT_NODE_NAME = "Result";
        private const string ELEMENT_OK = "Ok";
        private const string ELEMENT_NOTCONNECTED = "NotConnected";
        private const string ELEMENT_RECORDS_AFFECTED = "RecordsAffected";
        private const string ELEMENT_ERROR = "Error";

        /// <summary>
        /// Writes Ok always; RecordsAffected only for a successful result with a positive count;
        /// NotConnected and Error only for a failed one. The exception of a FailedResult is not
        /// written.
        /// </summary>
        public void ToXml(XmlNode resultNode)
        {
            if (resultNode == null)
            {
                throw new ArgumentNullException("resultNode");
            }

            // Set the OK element
            XmlOperations.SetBoolNodeValue(resultNode, ELEMENT_OK, IsOk);

            if (IsOk)
            {
                // Sets the RecordsAffected
                if (this.RecordsAffected > 0)
                {
                    // A zero count is omitted, so on reading a missing element falls back to 0 and
                    // yields the shared OKResult.
                    XmlOperations.SetIntNodeValue(resultNode, ELEMENT_RECORDS_AFFECTED, this.RecordsAffected);
                }
            }
            else
            {
                // If it is a FailedResult write
                // the Error element too.
                XmlOperations.SetBoolNodeValue(resultNode, ELEMENT_NOTCONNECTED, NotConnected);
                // Error holds the already formatted text, so reading it back passes it through
                // String.Format again; braces in it can change the text or fall back to the raw
                // string.
                XmlOperations.SetNodeValue(resultNode, ELEMENT_ERROR, Error);
            }
        }

        public XmlDocument ToXml()
        {
            // The root element is named Result; FromXml(XmlDocument) reads whatever the document
            // element is, not only this name.
            XmlDocument document = XmlOperations.CreateDocument(String.Format("<{0}/>", ROOT_NODE_NAME));

            this.ToXml(document.DocumentElement);

            return document;
        }
        
        /// <summary>
        /// A missing Ok element reads as false, so an empty node becomes a FailedResult with an
        /// empty error. Count 0 maps to the shared OKResult, e.g. 3 maps to a DataOKResult(3).
        /// </summary>
        public static Result FromXml(XmlNode resultNode)
        {
            if (resultNode == null)
            {
                throw new ArgumentNullException("resultNode");
            }

            bool isOk = XmlOperations.GetBoolNodeValue(resultNode, ELEMENT_OK, false);

            if (isOk == true)
            {
                int recordsAffected = XmlOperations.GetIntNodeValue(resultNode, ELEMENT_RECORDS_AFFECTED, 0);

                return (recordsAffected > 0) ? (Result)new DataOKResult(recordsAffected) : OKResult;
            
            }
            else
            {
                string error = XmlOperations.GetNodeValue(resultNode, ELEMENT_ERROR, String.Empty);

                bool notConnected = XmlOperations.GetBoolNodeValue(resultNode, ELEMENT_NOTCONNECTED, false);

                // NotConnected decides the subtype; NotConnectedResult(error) keeps the stored
                // text instead of the default message.
                return notConnected ? (Result)new NotConnectedResult(error) : new FailedResult(error);
            }
        }

        public static Result FromXml(XmlDocument document)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }

            return Result.FromXml(document.DocumentElement);
        }

        #endregion XmlSerialization

        #region Properties 

        /// <summary>
        /// Gets the static instance of <see cref="OKResult"/>.
        /// </summary>
        public static OKResult OKResult
        {
            // NO checks needed for performance reasons
            get { return OKResult.Instance; }
        }

        #endregion Properties 

        #region boolean

        /// <summary>
        /// Getsab bool indications wheter or not the Result is OK or not.
        /// </summary>
        public abstract bool IsOk { get; }

        /// <summary>
        /// Gets a bool indicating wheter we are connected to the server or not.
        /// </summary>
        public abstract bool NotConnected { get; }

        /// <summary>
        /// Gets a bool indicating wheter there are any records have been affected or not.
        /// </summary>
        public bool HasRecordsAffected
        {
            // Only positive counts count; a negative value passed to the constructor reads as no
            // records.
            get { return (this.RecordsAffected > 0); }
        }

        /// <summary>
        /// Gets the number of records affected
        /// </summary>
        public int RecordsAffected { get; private set; }

        /// <summary>
        /// Gets an bool indicating whether or not the Result failed.
        /// </summary>
        public bool IsFailed
        {
            // The opposite of IsOk
            get { return (!IsOk); }
        }

        #endregion boolean

        #region error

        /// <summary>
        /// Gets a string representing the error.
        /// </summary>
        public abstract string Error{ get; }

        #endregion error

        #region functions

        /// <summary>
        /// Converts the <see cref="Result"/> to a bool.
        /// The conversion expression is simply, <code> return ((instance != null) && (instance.IsOk)); </code>.
        /// </summary>
        /// <param name="instance"> An object convertable to a bool. </param>
        public static implicit operator bool(Result instance)
        {
            // A null result converts to false, so "if (result)" needs no separate null check.
            return ((instance != null) && (instance.IsOk));
        }

        #endregion functions

        /// <summary>
        /// The count is fixed at construction; failed results always pass 0.
        /// </summary>
        protected Result(int recordsAffected)
        {
            RecordsAffected = recordsAffected;
        }
    }
}
