/*
 * Sorts items by name or by time, in ascending or descending order.
 */
namespace TeachBoardEditor.Model
{
    public enum SortOrder
    {
        NameAsc,
        NameDesc,
        TimeAsc,
        TimeDesc
    }

}
