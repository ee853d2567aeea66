using Caltania.Privacy.Fields;

namespace Caltania.Bim.Privacy;

/// <summary>パッケージ内の一項目（項目名・値パーツ・パッケージ内パス）。</summary>
public sealed record PackageItem(string Field, FieldParts Parts, string Path);
