using System;

namespace Caltania.Bim.Inventory
{
    /// <summary>Collects the open model's inventory and answers with its summary.</summary>
    public interface IModelExporter
    {
        void Request(Action<ExportSummary> onDone);
    }
}
