/*
 * Holds the result of splitting a normalized value into tokens: every token in order, the ones
 * matching a keyword pattern, and the others joined into one string. Instances compare by value
 * over those three members, copy shallowly with Clone, and unpack with Deconstruct.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Resources;

namespace Caltania.Privacy.Rules
{
	/// <summary>
	/// A normalized value split into tokens, with the keyword tokens kept apart
	/// and the remaining tokens joined as text.
	/// </summary>
	sealed class TokenizedText : IEquatable<TokenizedText>
	{
		string text;

		IReadOnlyList<string> tokens;

		IReadOnlyList<string> keywords;

		public TokenizedText(string text, IReadOnlyList<string> tokens, IReadOnlyList<string> keywords)
		{
			this.text = text;
			this.tokens = tokens;
			this.keywords = keywords;
		}

		Type EqualityContract => typeof(TokenizedText);

		/// <summary>The tokens that are not keywords, joined.</summary>
		public string Text
		{
			get { return text; }
			set { text = value; }
		}

		/// <summary>All non-empty tokens, in order.</summary>
		public IReadOnlyList<string> Tokens
		{
			get { return tokens; }
			set { tokens = value; }
		}

		/// <summary>The tokens that matched the keyword pattern, in order.</summary>
		public IReadOnlyList<string> Keywords
		{
			get { return keywords; }
			set { keywords = value; }
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(StringTable.aDD());
			builder.Append(StringTable.ResourceString81());
			// PrintMembers always returns true, so a space always comes before the closing brace.
			if (PrintMembers(builder))
			{
				builder.Append(' ');
			}
			builder.Append('}');
			return builder.ToString();
		}

		bool PrintMembers(StringBuilder builder)
		{
			// Throws InsufficientExecutionStackException when little stack is left, rather than
			// overflowing while printing.
			RuntimeHelpers.EnsureSufficientExecutionStack();
			builder.Append(StringTable.su());
			builder.Append(Text);
			builder.Append(StringTable.aDd());
			// Append(object) writes the list's own ToString, not its elements; for the arrays
			// Redactor.Tokenize stores, that is the type name.
			builder.Append((object)Tokens);
			builder.Append(StringTable.aDE());
			builder.Append((object)Keywords);
			return true;
		}

		public static bool operator !=(TokenizedText left, TokenizedText right)
		{
			return !(left == right);
		}

		public static bool operator ==(TokenizedText left, TokenizedText right)
		{
			// The same reference, including both null, is equal; otherwise a null left side is
			// unequal and the rest goes to Equals.
			if ((object)left != right)
			{
				return (object)left != null && left.Equals(right);
			}
			return true;
		}

		public override int GetHashCode()
		{
			// Folds the same fields that Equals compares, so equal objects hash alike; the default
			// comparer gives 0 for a null member.
			return
				(
					(
						(EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(text)) * -1521134295
						+ EqualityComparer<IReadOnlyList<string>>.Default.GetHashCode(tokens)
					) * -1521134295
					+ EqualityComparer<IReadOnlyList<string>>.Default.GetHashCode(keywords)
				);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as TokenizedText);
		}

		public bool Equals(TokenizedText other)
		{
			if ((object)this != other)
			{
				// Lists compare through their own Equals, which for arrays is reference identity,
				// so separate tokenizations of one value differ unless they share lists.
				return (object)other != null && EqualityContract == other.EqualityContract && EqualityComparer<string>.Default.Equals(text, other.text) && EqualityComparer<IReadOnlyList<string>>.Default.Equals(tokens, other.tokens) && EqualityComparer<IReadOnlyList<string>>.Default.Equals(keywords, other.keywords);
			}
			return true;
		}

		public TokenizedText Clone()
		{
			TokenizedText clone = new TokenizedText(this);
			return clone;
		}

		TokenizedText(TokenizedText original)
		{
			// Copies references only, so the clone shares its token and keyword lists with the
			// original.
			text = original.text;
			tokens = original.tokens;
			keywords = original.keywords;
		}

		public void Deconstruct(out string text, out IReadOnlyList<string> tokens, out IReadOnlyList<string> keywords)
		{
			text = Text;
			tokens = Tokens;
			keywords = Keywords;
		}
	}
}
