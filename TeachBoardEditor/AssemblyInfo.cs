using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows;

[assembly: AssemblyTitle("TeachBoardEditor")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("TeachBoard")]
[assembly: AssemblyProduct("TeachBoardEditor")]
[assembly: AssemblyCopyright("Copyright ©  2017-2018")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: ThemeInfo(ResourceDictionaryLocation.ExternalAssembly, ResourceDictionaryLocation.SourceAssembly)]
[assembly: ComVisible(false)]

[assembly: Guid("0b04cff3-0410-4bd9-96dd-6dd525ed1bdd")]

[assembly: AssemblyVersion("3.2.0.0")]
[assembly: AssemblyFileVersion("3.2.0.0")]
