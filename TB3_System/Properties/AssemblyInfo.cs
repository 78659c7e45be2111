using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// App.GetDumpPath builds the crash report path from the company, product and title.
[assembly: AssemblyTitle("TB3_System")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("TeachBoard")]
[assembly: AssemblyProduct("TeachBoard")]
[assembly: AssemblyCopyright("")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: ComVisible(false)]

// The tests reach the internal models (SystemUpdater) and the settings.
[assembly: InternalsVisibleTo("TeachBoard.Tests")]

[assembly: AssemblyVersion("3.2.0.0")]
[assembly: AssemblyFileVersion("3.2.0.0")]
