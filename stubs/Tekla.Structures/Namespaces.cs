// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): namespaces the program only names in using directives.
namespace Tekla.Structures.Datatype { internal static class DatatypeNamespace { } }
namespace Tekla.Structures.Dialog { internal static class DialogNamespace { } }
namespace Tekla.Structures.Dialog.UIControls { internal static class UIControlsNamespace { } }
namespace Tekla.Structures.Drawing.UI { internal static class DrawingUINamespace { } }
namespace Tekla.Structures.Filtering { internal static class FilteringNamespace { } }
namespace Tekla.Structures.Filtering.Categories { internal static class CategoriesNamespace { } }
namespace Tekla.Structures.Model.UI { internal static class ModelUINamespace { } }
namespace Tekla.Structures.Model.Operations { internal static class OperationsNamespace { } }
