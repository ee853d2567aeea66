#nullable enable
namespace Caltania.Bim.Reporting
{
	using Caltania.Bim.Findings.V2;

	/// <summary>Plain-language labels for an <see cref="Outcome"/>.</summary>
	internal static class OutcomeText
	{
		/// <summary>Returns the short code for an <see cref="Outcome"/>.</summary>
		public static string OutcomeCode(Outcome outcome) => Caltania.Bim.Findings.ReportReader.CodeOf(outcome);

		/// <summary>Returns the human-readable message for an <see cref="Outcome"/>.</summary>
		public static string OutcomeLabel(Outcome outcome)
		{
			switch (outcome)
			{
				case Outcome.Violated:
					return global::Resources.StringTable.ResourceString1912();
				case Outcome.Review:
					return global::Resources.StringTable.ResourceString1913();
				case Outcome.NoData:
					return global::Resources.StringTable.ResourceString1914();
				case Outcome.Ok:
					return global::Resources.StringTable.ResourceString1915();
				// Any Outcome not listed here, including a value cast from an undefined integer,
				// falls through to the fallback label instead of throwing.
				default:
					return global::Resources.StringTable.ResourceString1916();
			}
		}
	}
}
