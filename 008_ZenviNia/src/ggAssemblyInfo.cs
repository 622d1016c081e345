using System;


namespace ZenviNia
{
  class ggAssemblyInfo
  {
    internal static string Version
    {
      get { return mVersion; }
    }

    internal static string mName = "Unknown";
    internal static string mVersion = "26.10.1.8";

  }

}
