// Built by Directory.Build.targets into test outputs under Mono only, next to the PresentationFramework one:
// Mono has no WPF, and the flight plan's STAR declares a property of WPF's Color (PresentationCore), so
// loading that class needs an assembly of that name, version and public key holding the type. Nothing
// here draws.
using System.Reflection;
[assembly: AssemblyVersion("4.0.0.0")]
[assembly: AssemblyDelaySign(true)]

namespace System.Windows.Media
{
    public struct Color { }
}
