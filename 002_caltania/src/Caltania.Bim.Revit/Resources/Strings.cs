namespace Resources;

/// <summary>The host's codes, log texts and file-dialog texts that are not the pane's keyed texts.</summary>
internal static partial class Strings
{
    // Why the IDS model view cache missed (IdsViewCache.LastMiss).
    public const string Cache_Empty = "empty";
    public const string Cache_Stale = "stale";
    public const string Cache_DocumentDiffers = "document-differs";
    public const string Cache_MappingDiffers = "mapping-differs";
    public const string Cache_SchemaMismatch = "schema-mismatch";
    public const string Cache_MissingProbe = "missing-probe";
    public const string Cache_ScopeDiffers = "scope-differs";
    public const string Cache_Hit = "hit";

    // Failure codes; the pane's texts for them are keyed Error_ + code.
    public const string IdsCheckFailed = "ids_check_failed";
    public const string TepFillFailed = "tep_fill_failed";
    public const string TepNotValid = "tep_not_valid";
    public const string TepWriteFailed = "tep_write_failed";

    // The states of a filled TEP item.
    public const string TepState_Filled = "filled";
    public const string TepState_Empty = "empty";

    public const string IdsFilePicker_LocalOrigin = "local";
    public const string TepFilePicker_DefaultFileName = "agr-teo.xml";
    public const string TepFilePicker_Filter = "TEP XML (*.xml)|*.xml";

    public const string NormsMarket_MarketChosen = "norms.market";
    public const string NormsMarket_Chosen = "norms market chosen";
    public const string NormsMarket_NotOffered = "The norms market is not offered here: ";
    public const string NormsMarket_ServerOffersNone = "No norms market is offered.";
}
