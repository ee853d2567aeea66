namespace Caltania.Rules.Engine.Py;

// the Python type of a PyValue; JSON null is Python's None
public enum PyKind
{
    None,
    Bool,
    Int,
    Float,
    Str,
    List,
    Dict,
    Null = None,
}
