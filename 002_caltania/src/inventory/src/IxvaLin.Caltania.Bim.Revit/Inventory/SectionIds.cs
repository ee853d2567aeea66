using Caltania.Bim.Inventory.V2;

namespace Caltania.Bim.Inventory
{
    /// <summary>The package field number of the project information section.</summary>
    public static class DataFile
    {
        public const int ProjectInfo = InventoryPackage.ProjectInfoFieldNumber;
    }

    /// <summary>The package field number of the elements section.</summary>
    public static class SectionId
    {
        public const int InventoryElements = InventoryPackage.ElementsFieldNumber;
    }
}
