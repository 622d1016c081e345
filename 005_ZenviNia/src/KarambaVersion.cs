namespace ZenviNia
{
    /// <summary>
    /// The Karamba releases the link knows; the Grasshopper plug-in matches the installed one
    /// against these names ("v" + version with '_' for '.').
    /// </summary>
    public enum KarambaVersion { NONE, v1_1_0, v1_1_1, v1_1_2, v1_1_5, v2_0_0, v2_1_0, v2_2_0, v2_3_0, v3_0 }
}
