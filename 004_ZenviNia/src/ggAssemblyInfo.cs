namespace ZenviNia
{
    /// <summary>
    /// Version is read-only to callers, but mVersion itself is a writable field, so assigning it
    /// changes what Version returns.
    /// </summary>
    internal class ggAssemblyInfo
    {
        internal static string Version { get { return mVersion; } }
        internal static string mName = "Unknown";
        internal static string mVersion = "26.5.29.7";
    }
}
