/*
 * Holds process-wide static state: a default name, one shared options instance, and a version
 * string read once from the executing assembly and then cached.
 */
namespace ZenviNia
{
	internal class ggAssembly
    {
        internal static string mName = "Unknown";
        internal static MelmeBexOptions mOptions = new MelmeBexOptions();

        private static string mVersion = "";
        internal static string Version 
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(mVersion))
                    {
                        mVersion = "0.0.0.0";
                        try { mVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
                        catch (System.Exception) { }
                    }
                }
                catch (System.Exception) { }
                return mVersion;
            }
        }
    }
}
