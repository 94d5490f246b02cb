// Stand-in for Furion namespaces the repo imports but takes nothing from: each holds one internal type so that its
// `using` compiles (no public members, and no extension methods that could clash with Z.ExtensionMethods).
namespace Furion.DataValidation { internal static class NamespaceMarker { } }
namespace Furion.Logging.Extensions { internal static class NamespaceMarker { } }
namespace Furion.Extensions { internal static class NamespaceMarker { } }
namespace Furion.Utils { internal static class NamespaceMarker { } }
namespace Furion.RemoteRequest.Extensions { internal static class NamespaceMarker { } }
namespace Furion.JsonSerialization { internal static class NamespaceMarker { } }
namespace Furion.EventBus { internal static class NamespaceMarker { } }
