namespace Caltania.Bim.Inventory.V2 {

  // The package's sections: InventoryRun and InventoryFiles find and fill them through IInventorySection (the generated State property).
  public sealed partial class ProjectInfoSection : IInventorySection { }
  public sealed partial class ElementsSection : IInventorySection { }
  public sealed partial class SchedulesSection : IInventorySection { }
  public sealed partial class SheetsAndAnnotationsSection : IInventorySection { }
}
