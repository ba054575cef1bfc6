using System;
using System.Reflection;
using System.Runtime.InteropServices;

// General Information about an assembly is controlled through the following
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("Resto.Front.Api.GetTablePlugin")]
[assembly: AssemblyDescription(ThisAssembly.AssemblyConfiguration)]
[assembly: AssemblyConfiguration(ThisAssembly.AssemblyConfiguration)]
[assembly: AssemblyCompany("braratro")]
[assembly: AssemblyProduct("Resto.Front.Api.GetTablePlugin")]
[assembly: AssemblyCopyright("Copyright © braratro 2022")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Setting ComVisible to false makes the types in this assembly not visible
// to COM components.  If you need to access a type in this assembly from
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]

// The following GUID is for the ID of the typelib if this project is exposed to COM
[assembly: Guid("0ccbbc3b-2e09-4534-bc22-d0e82dd46354")]

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//
[assembly: AssemblyVersion("1.1.3.5007")]
