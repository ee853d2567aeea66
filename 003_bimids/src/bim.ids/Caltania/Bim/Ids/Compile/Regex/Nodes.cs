/*
 * Empty base type for the syntax tree nodes that the parser produces.
 */
namespace App.Validation
{
    internal abstract class PatternNode
    {
    }
}
