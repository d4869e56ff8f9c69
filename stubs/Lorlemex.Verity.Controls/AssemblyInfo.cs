// Stand-in for the Lorlemex.Verity.Controls library: the XAML namespace mapping, and the namespaces the program
// imports without using a type from them (each needs one public type to exist).
using Avalonia.Metadata;

[assembly: XmlnsDefinition("https://schemas.lorlemex.com/verity", "Lorlemex.Verity.Controls")]
[assembly: XmlnsDefinition("https://schemas.lorlemex.com/verity", "Lorlemex.Verity.Controls.Plots")]

namespace Lorlemex.Verity.Controls.Common.Event { public static class VerityNamespaceMarker { } }
namespace Lorlemex.Verity.Controls.Controls.Common { public static class VerityNamespaceMarker { } }
namespace Lorlemex.Verity.Theme { public static class VerityNamespaceMarker { } }
namespace Lorlemex.Verity.Theme.Extensions { public static class VerityNamespaceMarker { } }
