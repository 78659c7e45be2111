/*
 * Lists the outcomes of checks made before an item is saved.
 */
namespace TeachBoardEditor.Model
{
    public enum PrerequisiteResult
    {
        OK,
        NoItem,
        InvalidName,
        InvalidPasswords,
        LengthOver,
        SavePathNotExist,
        ExceptionType,
    }
}
