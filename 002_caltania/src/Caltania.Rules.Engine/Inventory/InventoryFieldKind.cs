namespace Caltania.Rules.Engine.Inventory;

/// <summary>The kinds of field an inventory schema declares.</summary>
public static class InventoryFieldKind
{
    public const string String = "string";
    public const string Word = "word";
    public const string Enum = "enum";
    public const string Measure = "measure";
    public const string Ref = "ref";
    public const string List = "list";
}
