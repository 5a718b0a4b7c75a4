// Stand-in for the string tables that the code hides its own strings in (ey.acf, dl.vr,
// EstString.Get, EncryptedStrings.Get, Strings._). It decodes nothing: each numbered call returns a
// placeholder made from the number alone, and Strings._ returns its argument unchanged.

internal static class ey
{
    public static string acf(int number) { return "#" + number; }
}

internal static class dl
{
    public static string vr(int number) { return "#" + number; }
}

internal static class EstString
{
    public static string Get(int number) { return "#" + number; }
}

internal static class EncryptedStrings
{
    public static string Get(int number) { return "#" + number; }
}

// In the callers' namespace: a global Strings would take the place of GalvoMex.Properties.Strings
// in the files that import that namespace.
namespace VDXClient
{
    internal static class Strings
    {
        public static string _(string text) { return text; }
    }
}
