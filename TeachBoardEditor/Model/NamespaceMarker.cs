// Namespaces of earlier versions that some files still import. Nothing is used from them; each is
// declared with one marker type so that those using lines resolve.
namespace TB3_Setting { internal static class NamespaceMarker { } }
namespace TB3_Setting.XmlExchange { internal static class NamespaceMarker { } }
namespace TB3_TeachBoardData { internal static class NamespaceMarker { } }
namespace TB3_TeachBoardData.PenMove { internal static class NamespaceMarker { } }
namespace TeachBoard.Common.XmlRw.Blocks { internal static class NamespaceMarker { } }
namespace TeachBoardTool { internal static class NamespaceMarker { } }
