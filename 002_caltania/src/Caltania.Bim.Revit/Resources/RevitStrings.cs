using System.IO;

namespace Caltania.Bim.Revit.Resources.Strings;

/// <summary>The norms set-up's folder and setting names, log texts and log field names.</summary>
internal static class RevitStrings
{
    // Settings, read from the environment; each the name of its constant in NormsSetup.
    public const string NormsMarket_PackServerSetting = "CALTANIA_RULE_PACK_SERVER";
    public const string NormsMarket_PackServerTokenSetting = "CALTANIA_RULE_PACK_TOKEN";
    public const string NormsMarket_PackCacheOverrideSetting = "CALTANIA_RULE_PACK_DIR";
    public const string NormsMarket_PackLifecycleSetting = "CALTANIA_PACK_CEILING_DAYS";
    public const string NormsMarket_PackOfflineSetting = "CALTANIA_RULE_PACK_OFFLINE";
    public const string NormsMarket_PackOfflineValue = "1";

    public const string NormsMarket_PackFolder = "packs";
    public const string NormsMarket_BundledPackFolder = "packs";
    public const string NormsMarket_TokenStoreSuffix = ".token";
    public const string NormsMarket_BearerScheme = "Bearer";
    public const string Norms_MarketListSeparator = ",";

    /// <summary>The folder where a user may put pack files of their own.</summary>
    public static string NormsMarket_DefaultUserPackCache { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Caltania", "packs");

    public const string NormsMarket_PackStarted = "norms.setup";
    public const string NormsMarket_PackTrustCount = "norms packs: trusted keys and bundled open sets";
    public const string NormsMarket_PackUnverifiable = "no trusted pack key and no open set: local norms are off";
    public const string NormsMarket_PackLifecycle = "norms pack lifecycle";
    public const string NormsMarket_Started = "local norms started";
    public const string NormsMarket_PackServer_Rejected = "pack server setting refused: not an allowed address";
    public const string NormsMarket_WarmUp_Done = "norms pack refreshed";
    public const string NormsMarket_WarmUp_Failed = "norms pack refresh failed";

    public const string NormsMarket_KeyTrustedKeys = "trustedKeys";
    public const string NormsMarket_KeyBundled = "bundled";
    public const string NormsMarket_KeyAppLink = "appLink";
    public const string NormsMarket_KeyLifetimeDays = "lifetimeDays";
    public const string NormsMarket_KeyOffline = "offline";
    public const string NormsMarket_KeyMarket = "market";
    public const string NormsMarket_KeyAvailable = "available";
    public const string NormsMarket_KeyNetwork = "network";
    public const string NormsMarket_KeyDevelopmentBuild = "developmentBuild";
    public const string NormsMarket_KeyResult = "result";
}
