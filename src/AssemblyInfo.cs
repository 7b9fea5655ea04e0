using System.Reflection;

[assembly: AssemblyVersion(Agilent.BasebandStudio.N5103.AppVersion.Version)]
