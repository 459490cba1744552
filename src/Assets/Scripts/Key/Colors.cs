// The colour of a key and of the lock that it opens.
public enum Colors {
    /// <summary>
    /// A key opens a lock only when this value matches.
    /// </summary>
    red, green, blue
}
