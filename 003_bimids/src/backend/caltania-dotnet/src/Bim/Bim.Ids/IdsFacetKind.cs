/*
 * Six facet kinds, and Entity is zero, so it is the default.
 */
namespace Caltania.Bim.Ids;

public enum IdsFacetKind
{
    Entity,
    PartOf,
    Classification,
    Attribute,
    Property,
    Material,
}
