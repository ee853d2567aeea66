using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Caltania.Bim.Presentation.Norms
{
    /// <summary>Checks the run's inventory against local norms.</summary>
    public interface ILocalNormsCheck
    {
        Task<LocalNormsOutcome> CheckAsync(string? runId, CancellationToken cancellation);
    }

    /// <summary>The norms markets on offer and the one chosen.</summary>
    public interface INormsMarketChoice
    {
        IReadOnlyList<string> Markets { get; }

        string Market { get; set; }
    }

    /// <summary>The pack a local check would run on, without running it.</summary>
    public interface INormsPackPreview
    {
        NormsPackLabel? Preview();
    }

    /// <summary>Saves a report in the format the user picks; the path written, or null.</summary>
    public interface IReportSaver
    {
        string? Save(string suggestedName, Func<string, byte[]> contentFor, IReadOnlyList<string>? formats = null);
    }
}
