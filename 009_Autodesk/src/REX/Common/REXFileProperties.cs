namespace REX.Common
{
    // sets version values that will be inserted into the compiled assembly at compile time.
    // property values are specified via names of constants, described at
    // https://msdn.microsoft.com/en-us/library/6s4e2ss4.aspx
    // corresponding definitions at
    // https://msdn.microsoft.com/en-us/library/system.reflection.assemblyfileversionattribute(v=vs.110).aspx
    class REXFileProperties
    {
        /// <summary>
        /// Kept as a string so it can be concatenated into Version.
        /// </summary>
        public const string Major = "2018"; // corresponds to major version number in AssemblyVersion
        public const string Minor = "0"; // corresponds to minor version number in AssemblyVersion
        public const string Patch = "0"; // corresponds to build number in AssemblyVersion
        public const string Compilation = "4094"; // corresponds to revision number in AssemblyVersion
        /// <summary>
        /// Concatenating constants gives a compile-time constant, so it can be used in assembly
        /// attributes. With the current values it reads "2018.0.0.4094". Each part must stay a
        /// whole number that fits a 16-bit version field.
        /// </summary>
        public const string Version = Major + "." + Minor + "." + Patch + "." + Compilation;
        public const string Company = "Autodesk, Inc.";
        public const string Copyright = "© 2017 Autodesk, Inc. All rights reserved.";
        public const string Trademark = "Autodesk, Inc.";
    }
}
