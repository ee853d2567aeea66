/*
 * Represents a mutable piece of text with an index, a flag and a label, compared by value across
 * all four fields. Equals and GetHashCode cover the same fields, so equal segments hash alike, but
 * changing a field after a segment is stored in a hash-based collection changes its hash. ToString
 * builds its output from StringTable labels, and Clone and Deconstruct copy out the same four
 * fields.
 */
namespace Caltania.Privacy.Rules;

using System;
using System.Collections.Generic;
using System.Text;
using Resources;

internal sealed class TextSegment : IEquatable<TextSegment>
{
    private string? text;
    private int index;
    private bool flagged;
    private string label;

    public TextSegment(string? Literal, int index, bool flagged, string label)
    {
        this.text = Literal;
        this.index = index;
        this.flagged = flagged;
        this.label = label;
    }

    /// <summary>
    /// The class is sealed, so both sides always report TextSegment and this term never separates
    /// two segments in Equals.
    /// </summary>
    private Type EqualityContract => typeof(TextSegment);

    public string? Text
    {
        get => text;
        set => text = value;
    }

    public int GetIndex() => index;

    public void SetIndex(int value) => index = value;

    public bool GetFlagged() => flagged;

    public void SetFlagged(bool value) => flagged = value;

    public string GetLabel() => label;

    public void SetLabel(string value) => label = value;

    public override string ToString()
    {
        StringBuilder builder = new();
        builder.Append(StringTable.SegmentTypeName());
        builder.Append(StringTable.ResourceString81());
        // PrintMembers always returns true, so a space is always written before the closing brace.
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }
        builder.Append('}');
        return builder.ToString();
    }

    private bool PrintMembers(StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException instead of overflowing when the stack is
        // nearly exhausted.
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append(StringTable.TextMemberLabel());
        // A null Text appends nothing, so its label is followed directly by the next label.
        builder.Append((object?)Text);
        builder.Append(StringTable.IndexMemberLabel());
        builder.Append(GetIndex().ToString());
        builder.Append(StringTable.FlaggedMemberLabel());
        builder.Append(GetFlagged().ToString());
        builder.Append(StringTable.LabelMemberLabel());
        builder.Append((object?)GetLabel());
        return true;
    }
    public static bool operator !=(TextSegment? left, TextSegment? right) => !(left == right);
    public static bool operator ==(TextSegment? left, TextSegment? right) => ReferenceEquals(left, right) || (left is not null && left.Equals(right));
    /// <summary>
    /// The default comparer hashes a null text as 0; the null-forgiving operator only silences the
    /// compiler and does not change the result.
    /// </summary>
    public override int GetHashCode() => (((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string?>.Default.GetHashCode(text!)) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(index)) * -1521134295 + EqualityComparer<bool>.Default.GetHashCode(flagged)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(label);
    public override bool Equals(object? obj) => Equals(obj as TextSegment);
    public bool Equals(TextSegment? other) => ReferenceEquals(this, other) || (other is not null && EqualityContract == other.EqualityContract && EqualityComparer<string?>.Default.Equals(text, other.text) && EqualityComparer<int>.Default.Equals(index, other.index) && EqualityComparer<bool>.Default.Equals(flagged, other.flagged) && EqualityComparer<string>.Default.Equals(label, other.label));

    /// <summary>
    /// Strings are immutable and the other fields are values, so setters called later on either
    /// copy leave the other unchanged.
    /// </summary>
    public TextSegment Clone() => new(this);  // fresh copy

    // Copy constructor used by Clone.
    private TextSegment(TextSegment original)
    {
        text = original.text;
        index = original.index;
        flagged = original.flagged;
        label = original.label;
    }

    public void Deconstruct(out string? Literal, out int index, out bool flagged, out string label)
    {
        Literal = this.Text;
        index = this.GetIndex();
        flagged = this.GetFlagged();
        label = this.GetLabel();
    }
}
