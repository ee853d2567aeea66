using Caltania.Bim.Findings.V2;

namespace Caltania.Bim.Presentation;

/// <summary>The pane's fixed pieces of text.</summary>
public static class UiContext
{
    public const string EmDash = " — ";
}

/// <summary>How a list of names is joined in a line of the pane.</summary>
public static class Separators
{
    public const string List = ", ";
}

/// <summary>What a number column shows when nothing was counted.</summary>
public static class BimResources
{
    public const string NumberEmpty = "—";
}

/// <summary>Error codes that the Caltania station answers with.</summary>
public static class StationErrorCodes
{
    public const string LicenseUserNotFound = "license/user-not-found";
}

/// <summary>The text keys of an audit's title and of why it could not run.</summary>
public static class AuditKeys
{
    public static string TitleKey(string auditId) => "Audit_" + auditId.Replace('.', '_').Replace('-', '_');

    public static string? ReasonKey(UnavailableReason reason) => reason switch
    {
        UnavailableReason.Documents => UiKeys.AuditReasonDocuments,
        UnavailableReason.Planned => UiKeys.AuditReasonPlanned,
        _ => null,
    };
}

/// <summary>The formats a report saver offers when it is given none, and how the dialog's filters join.</summary>
public static class ReportFormats
{
    public const string Json = ".json";
    public const string Html = ".html";
    public const string Pdf = ".pdf";
    public const string Csv = ".csv";
    public const string FilterSeparator = "|";
}
