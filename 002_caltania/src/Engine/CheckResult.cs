/*
 * Wraps the outcome of a check: either a Report on success or a refusal string with detail on
 * failure, and Ran tells which case holds.
 */
namespace Caltania.Rules.Engine;

public sealed class CheckResult
{
    private readonly Report? report;
    private readonly string? refusal;
    private readonly string detail;

    private CheckResult(Report? report, string? refusal, string detail)
    {
        this.report = report;
        this.refusal = refusal;
        this.detail = detail;
    }

    public Report? Report => report;
    public string? Refusal => refusal;

    public string Detail => detail;
    public bool Ran => Report != null;

    internal static CheckResult Success(Report report) => new(report, null, Resources.StringTable.iX());

    /// <summary>
    /// Failure leaves Report null, so Ran is false; Success leaves Refusal null.
    /// </summary>
    internal static CheckResult Failure(string refusal, string detail = "") => new(null, refusal, detail);
}
