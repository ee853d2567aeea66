using System;
using System.Collections.Generic;

namespace Caltania.Bim.Presentation.Ids
{
    /// <summary>Picks local IDS files and checks them against the open model.</summary>
    public interface IIdsRunner
    {
        IdsFile PickLocalFile();

        void Check(IReadOnlyList<IdsFile> files, Action<IdsCheckOutcome> onDone);
    }

    /// <summary>The IFC export mapping files and version that the model is read with.</summary>
    public interface IIdsExportMappingPicker
    {
        IReadOnlyList<string> ExportMappingNames { get; }

        bool CanPickExportMapping { get; }

        bool PickExportMapping();

        void ClearExportMapping();

        IReadOnlyList<(string Id, string Name)> ExportVersions { get; }

        string ExportVersion { get; set; }
    }

    /// <summary>Fills the TEP file from the model.</summary>
    public interface ITepFiller
    {
        bool CanFillTep { get; }

        void FillTep(Action<TepFillOutcome> onDone);
    }
}
