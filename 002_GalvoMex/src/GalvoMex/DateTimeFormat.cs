namespace GalvoMex
{
    internal static class DateTimeFormat
    {
        internal const string SortableDateTimePattern = "yyyy'-'MM'-'dd'T'HH':'mm':'ss";
    }
}
