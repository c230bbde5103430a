using System;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: System.Reflection.AssemblyCompany("TelneRex.Android")]
[assembly: System.Reflection.AssemblyConfiguration("Debug")]
[assembly: System.Reflection.AssemblyDescription("TelneRex.Android")]
[assembly: System.Reflection.AssemblyFileVersion("1.0.0.0")]
[assembly: System.Reflection.AssemblyInformationalVersion("1.0.0.0")]
[assembly: System.Reflection.AssemblyProduct("TelneRex.Android")]
[assembly: System.Reflection.AssemblyTitle("TelneRex.Android")]
[assembly: System.Reflection.AssemblyMetadata("SourceRevisionId", "build.0.0.0.+")]
[assembly: System.Reflection.AssemblyVersion("1.0.0.0")]
[assembly: System.Runtime.Versioning.TargetFramework("MonoAndroid,Version=v13.0")]
