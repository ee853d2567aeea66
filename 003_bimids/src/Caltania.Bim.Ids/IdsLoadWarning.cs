using Caltania.Bim;

namespace Caltania.Bim.Ids;

/// <summary>
/// One count-only diagnostic emitted while loading an IDS file. It
/// carries no source text, value, path, or byte offset.
/// </summary>
public sealed class IdsLoadWarning {
    /// <summary>Class names in the wrong letter case were found and folded.</summary>
    public const string ClassNameCase = "compat.class-name-case";

    private readonly string code;
    /// <summary>
    /// How many times the condition was met. The constructor does not check the value, so zero or a
    /// negative count is stored as given.
    /// </summary>
    private readonly int count;

    /// <summary>Creates a warning.</summary>
    public IdsLoadWarning(string code, int count) {
        this.code = code;
        this.count = count;
    }

    public string Code {
        get {
            return this.code;
        }
    }

    public int Count {
        get {
            return count;
        }
    }
}
