namespace GalvoMex.Properties
{
    internal static class Strings
    {
        internal const string ARGUMENT_NULL__DOCUMENT = "document";
        internal const string ARGUMENT_NULL__RESULT_NODE = "resultNode";
        internal const string EXCEPTION_NULL__EXCEPTION = "exception";
        internal const string VAILDATE__NO_ERROR_TEXT = "error";
        internal const string XMLDOCUMENT__RESULT = "<{0}/>";
    }
}
