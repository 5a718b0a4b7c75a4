/*
 * Argument kinds; Switch is an alias of Key, so both share value zero.
 */
namespace GalvoMex.CommandLine
{
    public enum ArgType
    {
        Key,
        KeyValue,
        Switch = Key
    }
}
