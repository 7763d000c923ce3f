// Stand-in for WPF's System.Windows.Application: no WPF application runs in this process.
using System.Reflection;
using System.Windows.Threading;

[assembly: AssemblyVersion( "4.0.0.0" )]

namespace System.Windows
{
    public class Application : DispatcherObject
    {
        public static Application Current { get { return null; } }
    }
}

namespace System.Windows
{
    /// <summary>where a WPF assembly's theme resources are; the package framework's assembly carries the attribute</summary>
    public enum ResourceDictionaryLocation { None, SourceAssembly, ExternalAssembly }

    [AttributeUsage( AttributeTargets.Assembly )]
    public sealed class ThemeInfoAttribute : Attribute
    {
        public ThemeInfoAttribute( ResourceDictionaryLocation themeDictionaryLocation, ResourceDictionaryLocation genericDictionaryLocation ) { }
    }
}
