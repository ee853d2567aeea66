namespace Caltania.Rules.Engine;

/// <summary>The outcome of a rule finding. <see cref="Fail"/> and <see cref="Advisory"/> are verdicts on the way
/// to a reported outcome: a certain failure and an uncertain one, before the rule's ceiling and reasons demote them.</summary>
public enum Outcome
{
    Ok,
    Violated,
    Review,
    NoData,
    Fail,
    Advisory,
}
