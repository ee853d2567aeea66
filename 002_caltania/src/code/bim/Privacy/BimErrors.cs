namespace Caltania.Bim.Privacy;

/// <summary>Failure codes of the add-in's own privacy steps.</summary>
public static class BimErrors
{
	/// <summary>An embedded pack file could not be read.</summary>
	public const string ModelContentRejected = "model_content_rejected";

	/// <summary>The assembly carries no pack digest to verify the pack against.</summary>
	public const string PackSealInvalid = "pack_seal_invalid";
}
