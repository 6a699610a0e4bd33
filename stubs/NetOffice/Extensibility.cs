// Stand-in for NetOffice.ExtensibilityApi. IDTExtensibility2 itself is the real one, from the Microsoft.VisualStudio.Interop
// package that stdole brings.
namespace NetOffice.ExtensibilityApi
{
    internal static class NamespaceMarker { }
}
