/*
 * Three cardinality values, and Required is the default because it is zero.
 */
namespace Caltania.Bim.Ids;

public enum IdsCardinality
{
    Required,
    Optional,
    Prohibited,
}
