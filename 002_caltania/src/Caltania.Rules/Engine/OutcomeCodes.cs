using System;

namespace Caltania.Rules.Engine;

/// <summary>The stable codes for the <see cref="Outcome"/> of a rule finding.</summary>
/// <remarks>
/// The numeric code is the <see cref="Outcome"/> enum's underlying value; the string code is how the outcome is written in a
/// rules catalogue.
/// </remarks>
public static class OutcomeCodes
{
    /// <summary>The YAML string this outcome is written as in a rules catalogue.</summary>
    public static string Code(Outcome outcome) => outcome switch
    {
        Outcome.Ok => "ok",
        Outcome.Violated => "violated",
        Outcome.Review => "review",
        Outcome.NoData => "nodata",
        _ => "nodata",
    };

    /// <summary>The integer code for the outcome.</summary>
    internal static int ToOrdinal(Outcome outcome) => (int)outcome;

    /// <summary>The outcome with the given YAML string code.</summary>
    internal static Outcome ParseOutcome(string code) => code switch
    {
        "ok" => Outcome.Ok,
        "violated" => Outcome.Violated,
        "review" => Outcome.Review,
        "nodata" => Outcome.NoData,
        _ => throw new ArgumentException("Unknown outcome code.", nameof(code)),
    };
}
