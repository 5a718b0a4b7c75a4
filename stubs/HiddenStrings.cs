// Stand-in for the string tables that the code hides its own strings in (ey.acf, dl.vr,
// EstString.Get). It decodes nothing: each call returns a placeholder made from the number alone.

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
