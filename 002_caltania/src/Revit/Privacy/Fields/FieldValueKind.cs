namespace Caltania.Privacy.Fields
{
    /// <summary>The JSON primitive a <see cref="FieldValue"/> holds; <see cref="Null"/> is the default state.</summary>
    public enum FieldValueKind
    {
        Null,
        Text,
        Number,
        Bool,
    }
}
