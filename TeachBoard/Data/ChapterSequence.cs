/*
 * Holds a chapter's number and name, set once in the constructor; its text form is the name alone.
 */
using System;

namespace TeachBoard.Data
{
    public class ChapterSequence
    {
        public int Number { get; private set; }
        public string Name { get; private set; } //名前

        public ChapterSequence(int number, String name)
        {
            Number = number;
            Name = name;
        }

        public override string ToString()
        {
            // The number is left out, so chapters with the same name print alike.
            return Name;
        }
    }
}
