/**
 * @file      Namespaces.cs
 * @brief     旧モジュールの名前空間（TB3_X のクラスは TB3_Class に移った）
 *
 * using で名前を挙げられている名前空間。型のない名前空間は他のアセンブリから見えないので、
 * 使われる型か、目印の型を一つ置く。
 */
namespace TB3_Base
{
    // 別名（using Console = TB3_Base.TB3_Console）の対象
    public static class TB3_Console { }
}
namespace TB3_Base.Define { internal static class NamespaceMarker { } }
namespace TB3_Base.TB_Base { internal static class NamespaceMarker { } }    // 名前空間のまま（クラス TB_Base は TB3_Class）
namespace TB3_Class.TB_Define { internal static class NamespaceMarker { } }
namespace TB3_Localize { internal static class NamespaceMarker { } }
namespace TB3Localize { internal static class NamespaceMarker { } }
namespace TB3_Sequence { internal static class NamespaceMarker { } }
namespace TB3_Drawing { internal static class NamespaceMarker { } }
namespace TB3_Pen { internal static class NamespaceMarker { } }
namespace TB3_Pen.Pen { internal static class NamespaceMarker { } }
namespace TB3_BlockEdit { internal static class NamespaceMarker { } }
namespace TB3_BlockManage { internal static class NamespaceMarker { } }
namespace TB3_SoundRec { internal static class NamespaceMarker { } }
namespace TB3_SoundPlay { internal static class NamespaceMarker { } }
namespace TB3_UAM { internal static class NamespaceMarker { } }
namespace TB3_Util { internal static class NamespaceMarker { } }
namespace TB3_Image
{
    // 画像の保存形式
    public enum ImageSaveFormat
    {
        BMP,
        JPEG,
        PNG,
    }
}
