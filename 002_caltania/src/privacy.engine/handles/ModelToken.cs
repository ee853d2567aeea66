/*
 * Holds one token's start, end and part-of-speech tag and formats them as text: ToString writes
 * two string-table pieces, then PrintMembers appends the members before the closing brace.
 */
using System.Text;

using Resources;

namespace Caltania.Privacy.Engine;


/// <summary>
/// Represents a single token spanning <paramref name="Start"/> to
/// <paramref name="End"/>, tagged with <paramref name="PartOfSpeech"/>.
/// </summary>
public record struct ModelToken(int Start, int End, string PartOfSpeech)
{
    /// <inheritdoc />
    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append(StringTable.ResourceString3230());
        builder.Append(StringTable.ResourceString81());
        // PrintMembers always returns true, so a space always comes before the closing brace.
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }
        builder.Append('}');
        return builder.ToString();
    }

    /// <summary>
    /// Appends each member value after its string-table label, in Start, End, PartOfSpeech order.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append(StringTable.ResourceString2774());
        builder.Append(Start);
        builder.Append(StringTable.ResourceString2777());
        builder.Append(End);
        builder.Append(StringTable.ResourceString3231());
        builder.Append(PartOfSpeech);
        return true;
    }
}
