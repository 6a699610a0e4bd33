/*
 * Namespaces that the add-in's files import but that hold nothing the built program uses. Each is declared here by
 * an empty marker class so that the using lines compile. Welvitor.OfficeAddin.Net.ExtensionMethods must never be
 * declared (it would capture the name ExtensionMethods.DocumentExt inside Welvitor.OfficeAddin.Net.AddinManager).
 */

namespace Welvitor.OfficeAddin.Net.Common.Exceptions
{
    /// <summary>Declares the namespace.</summary>
    internal static class NamespaceMarker { }
}

namespace Welvitor.OfficeAddin.Net.Common.Helpers
{
    /// <summary>Declares the namespace.</summary>
    internal static class NamespaceMarker { }
}

namespace Welvitor.OfficeAddin.Net.Common.WelvitorCloudServiceClient
{
    /// <summary>Declares the namespace.</summary>
    internal static class NamespaceMarker { }
}

namespace Welvitor.OfficeAddin.Net.Common.Ext
{
    /// <summary>Declares the namespace.</summary>
    internal static class NamespaceMarker { }
}

namespace Welvitor.OfficeAddin.Net.Common.LanviTiaLibraryInteropServices
{
    /// <summary>Declares the namespace.</summary>
    internal static class NamespaceMarker { }
}

namespace Welvitor.OfficeAddin.Net.Common.WelvitorServicesInteropServices
{
    /// <summary>Declares the namespace.</summary>
    internal static class NamespaceMarker { }
}

namespace Welvitor.OfficeAddin.Net.Common.HelperArgs.UI
{
    /// <summary>Declares the namespace.</summary>
    internal static class NamespaceMarker { }
}

namespace Welvitor.OfficeAddin.Net.Engine
{
    /// <summary>Declares the namespace.</summary>
    internal static class NamespaceMarker { }
}

namespace Welvitor.OfficeAddin.Net.UI.Services
{
    /// <summary>Declares the namespace.</summary>
    internal static class NamespaceMarker { }
}

namespace Welvitor.OfficeAddin.Net.UI.EventArgsTypes
{
    /// <summary>Declares the namespace.</summary>
    internal static class NamespaceMarker { }
}

namespace Welvitor.OfficeAddin.Net.UI.ChildForms
{
    /// <summary>Declares the namespace.</summary>
    internal static class NamespaceMarker { }
}

namespace Welvitor.OfficeAddin.Net.UI.Security
{
    /// <summary>Declares the namespace.</summary>
    internal static class NamespaceMarker { }
}

namespace Welvitor.OfficeAddin.Net.UI.Security.AuthCodeHandler
{
    /// <summary>Declares the namespace.</summary>
    internal static class NamespaceMarker { }
}

namespace Welvitor.OfficeAddin.Net.UI.Security.Creds
{
    /// <summary>Declares the namespace.</summary>
    internal static class NamespaceMarker { }
}

namespace Welvitor.OfficeAddin.Net.UI.Security.Events
{
    /// <summary>Declares the namespace.</summary>
    internal static class NamespaceMarker { }
}

namespace Welvitor.OfficeAddin.Net.UI.Utils
{
    /// <summary>Declares the namespace.</summary>
    internal static class NamespaceMarker { }
}

namespace Welvitor.PdfCreator.PowerPoint.Utils
{
    /// <summary>Declares the namespace (imported by AddinManagerPowerPoint.cs).</summary>
    internal static class NamespaceMarker { }
}
