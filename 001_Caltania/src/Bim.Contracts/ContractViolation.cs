namespace Caltania.Bim.Contracts;

/// <summary>One broken rule: the field path (as buf.validate writes it) and what is wrong there.</summary>
public sealed record ContractViolation(string Path, string Message);

public static partial class ContractValidator
{
    // Field paths: a.b, items[0].c, labels["key"].d.
    private const string PathSeparator = ".";
    private const string IndexPrefix = "[";
    private const string IndexSuffix = "]";
    private const string MapKeyPrefix = "[\"";
    private const string MapKeySuffix = "\"].";

    // RE2's $ matches only at the very end; .NET's also before a final newline, so a trailing $ becomes \z.
    private const string DollarAnchor = "$";
    private const string EscapedDollarAnchor = "\\$";
    private const string SpanningLineTerminatorAnchor = "\\z";

    // UnsupportedRules entries: the element's full name, then what it declares.
    private const string UnsupportedOneof = ": message rules are not evaluated";
    private const string UnsupportedOneofSuffix = ": oneof rules are not evaluated";
    private const string UnsupportedFieldSeparator = ": rules not evaluated: ";

    private const string UuidPatternText = "^[0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{12}\\z";
}
