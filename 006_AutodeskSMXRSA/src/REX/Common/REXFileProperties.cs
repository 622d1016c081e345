namespace REX.Common
{
    /// <summary>
    /// Holds compile-time constants only, so each value is baked into any assembly that references
    /// it; changing one requires rebuilding those assemblies, not just this one. Version joins the
    /// four parts with dots, giving "2018.0.0.4094", the four-part form assembly version attributes
    /// accept.
    /// </summary>
    class REXFileProperties
    {
        /// <summary>
        /// Major version of the REx product added to assembly info
        /// </summary>
        public const string Major = "2018";

        /// <summary>
        /// Minor version of the REx product added to assembly info
        /// </summary>
        public const string Minor = "0";

        /// <summary>
        /// Patch version of the REx product added to assembly info
        /// </summary>
        public const string Patch = "0";

        /// <summary>
        /// Compilation of the REx product added to assembly info
        /// </summary>
        public const string Compilation = "4094";

        /// <summary>
        /// Version string added to assembly info
        /// </summary>
        public const string Version = Major + "." + Minor + "." + Patch + "." + Compilation;

        /// <summary>
        /// Company string added to assembly info
        /// </summary>
        public const string Company = "Autodesk, Inc.";

        /// <summary>
        /// Copyright string added to assembly info
        /// </summary>
        public const string Copyright = "© 2017 Autodesk, Inc. All rights reserved.";

        /// <summary>
        /// Trademark string added to assembly info
        /// </summary>
        public const string Trademark = "Autodesk, Inc.";

    }
}
