using Caltania.Bim.Ids;

namespace Caltania.Bim.Presentation.Ids;

/// <summary>The partOf relations that the IDS findings single out.</summary>
public static class IdsPartFinding
{
    /// <summary>Containment in the spatial structure: the storey or lot that an element stands in.</summary>
    public const string SpatialStructureRelation = IdsPartOfFacet.ContainedInSpatialStructure;
}
