/*
 * Declares an internal exception for encoding failures; its constructors pass any message and
 * inner exception straight to Exception.
 */
using System;

namespace TeachBoard.Encode
{
    /// <summary>Exception for TeachBoard Encoding.</summary>
    class TeachBoardEncodeException : Exception
    {
        public TeachBoardEncodeException() { }
        public TeachBoardEncodeException(string message) : base(message) { }
        public TeachBoardEncodeException(string message, Exception inner) : base(message, inner) { }
    }
}
