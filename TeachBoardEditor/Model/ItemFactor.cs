/*
 * Holds the name and the image, sound and draw type strings of a file item, and checks whether
 * they are all filled in or all empty.
 */
using System;

namespace TeachBoardEditor.Model
{
    /// <summary>
    /// ファイルアイテムが持つべき情報
    /// </summary>
    public struct ItemFactor
    {
        /// <summary>
        /// 名前
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// タイプ
        /// </summary>
        public string ImageType { get; set; }

        /// <summary>
        /// 音声
        /// </summary>
        public string SoundType { get; set; }

        /// <summary>
        /// 文字図形
        /// </summary>
        public string DrawType { get; set; }

        /// <summary>
        /// The call to this() initialises every auto-property, so the struct can be assigned before
        /// Name is set.
        /// </summary>
        public ItemFactor(string name) : this()
        {
            Name = name;
        }

        public ItemFactor(string name, string imageType, string soundType, string drawType)
            : this()
        {
            Name = name;
            ImageType = imageType;
            SoundType = soundType;
            DrawType = drawType;
        }

        public bool IsGathered()
        {
            // The item is complete only if all four strings, including Name, are non-empty.
            if (String.IsNullOrEmpty(Name) || String.IsNullOrEmpty(ImageType) || String.IsNullOrEmpty(SoundType) || String.IsNullOrEmpty(DrawType))
            {
                return false;
            }

            return true;
        }

        public bool IsNothing()
        {
            // Name is ignored here: an item with a name but no types still counts as nothing.
            if (String.IsNullOrEmpty(ImageType) && String.IsNullOrEmpty(SoundType) && String.IsNullOrEmpty(DrawType))
            {
                return true;
            }

            return false;
        }

    }
}
