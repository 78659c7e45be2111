/*
 * Declares two enums for view-model messages, whose members take implicit values counting from
 * zero.
 */
namespace TeachBoardEditor.ViewModel
{
    /// <summary>
    /// Window message kinds.
    /// </summary>
    public enum WindowMessageType
    {
        Fix,
        Chapter
    }

    /// <summary>
    /// An uninitialized VoidMessageType equals EditorClose, its first member.
    /// </summary>
    public enum VoidMessageType
    {
        EditorClose,
        PositiveClose,
        NegativeClose
    }
}
