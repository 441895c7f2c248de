using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyVersion(RevitAddins.Properties.AssemblyVersion)]
[assembly: AssemblyFileVersion(RevitAddins.Properties.Version)]
[assembly: AssemblyCompany(RevitAddins.Properties.Company)]
[assembly: AssemblyCopyright(RevitAddins.Properties.Copyright)]
[assembly: AssemblyTrademark(RevitAddins.Properties.Trademark)]
[assembly: InternalsVisibleTo("Revit2RobotConnector.Tests")]
[assembly: InternalsVisibleTo("Revit2RobotConnector.Example")]
