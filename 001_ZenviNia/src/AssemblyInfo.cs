using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("ggRhinoCommon")]
[assembly: AssemblyDescription("")]
// When GGTest is set to true in build settings, a TEST confirmation window will pop up
#if (GGTest)
[assembly: AssemblyConfiguration("TEST")]
#else
[assembly: AssemblyConfiguration("")]
#endif
[assembly: AssemblyCompany("ZenviNia")]
[assembly: AssemblyProduct("ggRhinoCommon")]
[assembly: AssemblyCopyright("Copyright © ZenviNia. 2017-2020")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
// Replace with null for non-disaplyed version
[assembly: AssemblyInformationalVersion("26.4.20.8")]
// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]

// The following GUID is for the ID of the typelib if this project is exposed to COM
// This will also be the Guid of the Rhino plug-in
[assembly: Guid("a475a4ae-5ec6-4d03-afcf-912a42769b60")]

// Object Model Version 
// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//
// You can specify all the values or you can default the Build and Revision Numbers 
// by using the '*' as shown below:
[assembly: AssemblyVersion("26.04.20.8")]
