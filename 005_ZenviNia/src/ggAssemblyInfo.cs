using System;
namespace ZenviNia
{
    class ggAssemblyInfo
    {
        internal static string mName = "Unknown";
        internal static string mVersion = "26.5.29.8";
        internal static string Version { get { return mVersion; } }
    }
}
