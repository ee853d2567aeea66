/*
 * Thrown for malformed patterns and for patterns exceeding the repeat or automaton size limits;
 * ErrorText keeps the message.
 */
#nullable enable
using System;

namespace App.Xml
{
	internal sealed class PatternSyntaxException : Exception
	{
		private readonly string errorText;

		public PatternSyntaxException(string message)
			: base(message)
		{
			errorText = message;
		}

		public string ErrorText => errorText;
	}
}
