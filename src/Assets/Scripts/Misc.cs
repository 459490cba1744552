/// <summary>
/// Formats a string through string.Format, passing the arguments through unchanged.
/// </summary>
public static class Misc {
    public static string Fmt(string format, params object[] args) {
        return string.Format(format, args);
    }
}
