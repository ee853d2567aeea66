using System;

namespace App.Validation
{
    internal sealed class PatternException : Exception
    {
        private readonly string message;

        public PatternException(string text)
            : base(text)
        {
            message = text;
        }

        /// <summary>
        /// Returns the text given to the constructor, which is the same as the base Message.
        /// </summary>
        public new string Message()
        {
            return message;
        }
    }
}
