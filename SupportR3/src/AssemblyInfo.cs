using System.Reflection;

// labelVersion shows Application.ProductVersion, which is read from here.
[assembly: AssemblyVersion("3.0.0.0")]
