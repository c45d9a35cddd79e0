/*
 * The assembly's version and copyright, which the command-line header reads. The copyright text is
 * not in the source.
 */
using System.Reflection;
using System.Windows;

[assembly: AssemblyCopyright("")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
