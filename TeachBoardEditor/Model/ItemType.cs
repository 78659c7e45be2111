/*
 * Defines the item categories: image, draw, sound and other.
 */
namespace TeachBoardEditor.Model
{
    public enum ItemType
    {
        Image,
        Draw,
        Sound,
        Other,
    }
}
