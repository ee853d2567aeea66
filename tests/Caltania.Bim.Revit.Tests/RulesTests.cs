using Caltania.Bim.Host.Norms;
using Caltania.Bim.Inventory;
using Caltania.Bim.Markets;
using Caltania.Bim.Inventory.V2;
using Caltania.Diagnostics;
using Caltania.Bim.Rules;
using Caltania.Rules.Engine.Packs;
using Caltania.Rules.V1;
using Google.Protobuf;

namespace Caltania.Bim.Revit.Tests;

/// <summary>
/// Covers rule packs: the embedded open set, sealed packs and their refusals, and the pack store.
/// </summary>
public class RulesTests
{
    /// <summary>
    /// Found once for the class. With no 002_caltania/rules above the binaries, the type fails to
    /// initialise and every test in it fails.
    /// </summary>
    private static readonly string Root = FindRoot();
    private static readonly string Markets = Path.Combine(Root, "002_caltania", "rules", "markets");
    private static readonly DateTimeOffset Now = new(2026, 6, 1, 0, 0, 0, TimeSpan.Zero);

    // the test's own signing key pair, handed in as the listed trusted keys; the add-in trusts no such key
    private static readonly byte[] Seed = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
    /// <summary>
    /// Sealed signs with Seed under key id test-key, so this entry is the one that verifies it.
    /// </summary>
    private static readonly Dictionary<string, byte[]> Trusted = new() { ["test-key"] = Ed25519.PublicKey(Seed) };
    private static readonly PackExpectations Expect = new() { Market = "RU" };

    private static string FindRoot()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (Directory.Exists(Path.Combine(dir.FullName, "002_caltania", "rules"))) return dir.FullName;
        throw new DirectoryNotFoundException("002_caltania/rules");
    }

    private static InventoryPackage OwnInventory() => JsonParser.Default.Parse<InventoryPackage>(
        File.ReadAllText(Path.Combine(Root, "tests", "Caltania.Bim.Revit.Tests", "Data", "Rules", "inventory.json")));

    /// <summary>
    /// The pack is valid from a day before Now until 20 days after. With licencePublic, the payload
    /// is sealed to that licence key.
    /// </summary>
    private static SignedRulePack Sealed(byte[]? licencePublic = null) => RulePacks.Seal(RulePacks.FromDirectory(Markets, "RU"),
        new PackSeal { KeyId = "test-key", IssuedAt = Now.AddDays(-1), NotBefore = Now.AddDays(-1), ExpiresAt = Now.AddDays(20) },
        Seed, licencePublic);

    [Fact]
    public void TheEmbeddedOpenSetChecksAnInventoryAndSaysWhichElementViolatesWhat()
    {
        var openSet = OpenSetFiles.Embedded(typeof(RulePacks).Assembly, "RU")!;
        var result = LocalNorms.CheckOpen(openSet, "2025.1", OwnInventory());

        Assert.True(result.Ran, result.Refusal + " " + result.Detail);
        Assert.True(result.Pack.IsOpenSet);
        var width = Assert.Single(result.Report.Rules, r => r.Id == "exit_door_width");
        // Two exit doors are checked, and the 700 mm one misses the 800 mm required.
        Assert.Equal((2, 1, 1), (width.Checked, width.Ok, width.Violated));
        Assert.Equal(new[] { "exit_door_width", "stair_riser_height" }, result.Report.Findings.Select(f => f.RuleId));
        var door = result.Report.Findings[0];
        Assert.Equal(Caltania.Bim.Findings.V2.Outcome.Violated, door.Outcome);
        Assert.Equal(("5d1c-door-exit-west", "311388"), (Assert.Single(door.Elements).UniqueId, door.Elements[0].ElementId));
        Assert.Equal((700, 800), (door.Measured, door.Required));
        Assert.Equal("7a20-stair-basement", Assert.Single(result.Report.Findings[1].Elements).UniqueId);
        // the accessibility audit is not part of the open set
        Assert.DoesNotContain(result.Report.Rules, r => r.Id == "accessible_door_width");
    }

    [Fact]
    public void TheEmbeddedOpenSetIsTheOpenCutOfTheRulesFolder()
    {
        // The embedded bytes must equal the cut built now. After rewriting the file, the assembly
        // must be rebuilt for the embedded copy to change.
        var built = OpenRuleSet.Cut(RulePacks.FromDirectory(Markets, "RU")).ToByteArray();
        // CALTANIA_WRITE_OPEN_SETS=1 rewrites the embedded file from the folder
        if (Environment.GetEnvironmentVariable("CALTANIA_WRITE_OPEN_SETS") == "1")
            File.WriteAllBytes(Path.Combine(Root, "002_caltania", "rules", "RU.pack.bin"), built);
        Assert.Equal(built, OpenSetFiles.Embedded(typeof(RulePacks).Assembly, "RU")?.ToByteArray());
    }

    [Fact]
    public void APackSealedFromTheRulesFolderOpensAndRunsUnderItsSigningKey()
    {
        // Round-tripped through bytes, so the check reads the pack as it would from a file.
        var signed = SignedRulePack.Parser.ParseFrom(Sealed().ToByteArray());
        var result = LocalNorms.Check(signed, "test", OwnInventory(), Trusted, Expect, Now);

        Assert.True(result.Ran, result.Refusal + " " + result.Detail);
        Assert.Equal(("RU", "2025.1", "test-key", false), (result.Pack.Market, result.Pack.DataVersion, result.Pack.KeyId, result.Pack.IsOpenSet));
        // the full pack also holds the accessibility audit, whose 900 mm the 700 mm door misses
        Assert.Equal(1, Assert.Single(result.Report.Rules, r => r.Id == "accessible_door_width").Violated);

        // held in the pack store and run by the add-in's runner for its market, as NormsSetup names it (lower case)
        var root = Path.Combine(Path.GetTempPath(), "caltania-" + Guid.NewGuid().ToString("N"));
        var store = new LocalPackStore(Path.Combine(root, "packs"), Array.Empty<string>(), "test", Log.Null);
        // Save and the runner use this lower-case market key, while the store test uses "RU".
        var market = Assert.Single(NormsMarkets.For(BimMarkets.Russia.Platform), m => m == "ru");
        store.Save(market, signed, Now);
        var work = new WorkFolder(root);
        // the sections the collection writes beside the elements, and the door type names fingerprinted as it leaves them
        var collected = OwnInventory();
        collected.MergeFrom(JsonParser.Default.Parse<InventoryPackage>("""
            {"host": {"kind": "HOST_KIND_REVIT", "version": "2024", "build": "test", "language": "ru"},
             "projectInfo": {"state": {"status": "SECTION_STATUS_COLLECTED"}}, "schedules": {"state": {"status": "SECTION_STATUS_COLLECTED"}},
             "sheetsAndAnnotations": {"state": {"status": "SECTION_STATUS_COLLECTED"}}}
            """));
        foreach (var door in collected.Elements.Doors) door.TypeName = "3f11da64b8caee5732a020c5be2f1333";
        File.WriteAllBytes(Path.Combine(work.Create(out var runId), InventoryFiles.Package), collected.ToByteArray());
        // The runner also holds the embedded open set, yet the outcome carries test-key and the
        // accessibility rule, so the stored full pack is used over the open set.
        var runner = new LocalNormsRunner(market, work, NoRulePackServer.Instance, store, Trusted, Log.Null, () => Now,
            OpenSetFiles.Embedded(typeof(RulePacks).Assembly, "RU"), deleteLicencedFiles: false);
        var outcome = runner.CheckAsync(runId, CancellationToken.None).Result;
        Assert.Equal(("RU", "test-key"), (outcome.Pack!.Market, outcome.Pack.KeyId));
        Assert.Contains(outcome.Report!.Rules, r => r.Id == "accessible_door_width");
        Directory.Delete(root, true);
    }

    [Fact]
    public void APackIsRefusedForAnUnknownKeyABadSignatureATamperedPayloadOrOutsideItsWindow()
    {
        var signed = Sealed();
        var otherSeed = Enumerable.Repeat((byte)7, 32).ToArray();
        var tampered = signed.Clone();
        // One zero byte is appended to the payload, while the header and signature stay as sealed.
        tampered.Payload = ByteString.CopyFrom(signed.Payload.Concat(new byte[] { 0 }).ToArray());
        var cases = new (SignedRulePack Pack, Dictionary<string, byte[]> Keys, DateTimeOffset At, string Code)[]
        {
            (signed, new Dictionary<string, byte[]> { ["other-key"] = Ed25519.PublicKey(Seed) }, Now, RulePackException.UnknownKey),
            (signed, new Dictionary<string, byte[]> { ["test-key"] = Ed25519.PublicKey(otherSeed) }, Now, RulePackException.BadSignature),
            (tampered, Trusted, Now, RulePackException.PayloadMismatch),
            (signed, Trusted, Now.AddDays(-2), RulePackException.NotYetValid),
            (signed, Trusted, Now.AddDays(20), RulePackException.Expired),
        };
        foreach (var (pack, keys, at, code) in cases)
            Assert.Equal(code, LocalNorms.Check(pack, "test", OwnInventory(), keys, Expect, at).Refusal);
    }

    [Fact]
    public void AnEncryptedPackIsRefusedWithoutItsLicenceKey()
    {
        // sealed to a licence public key whose private half nobody here holds
        var signed = Sealed(PackCrypto.X25519Public(PackCrypto.Random(32)));
        Assert.Equal(PackEncryption.Aes256GcmLicense, RulePackHeader.Parser.ParseFrom(signed.Header).Encryption);

        // Even with the licence fingerprint matching, no key opens the payload.
        var result = LocalNorms.Check(signed, "test", OwnInventory(), Trusted,
            new PackExpectations { Market = "RU", LicenseFingerprint = RulePackHeader.Parser.ParseFrom(signed.Header).LicenseFingerprint },
            Now, cipher: LicencePackCipher.Instance);
        Assert.Equal(RulePackException.Encrypted, result.Refusal);
    }

    [Fact]
    public void TheStoreHandsBackASavedPackAndSweepsItOnceItsLifetimeEnds()
    {
        var folder = Path.Combine(Path.GetTempPath(), "caltania-" + Guid.NewGuid().ToString("N"));
        var store = new LocalPackStore(folder, Array.Empty<string>(), "test", Log.Null);
        var signed = Sealed();
        store.Save("RU", signed, Now);

        Assert.Equal(signed, Assert.Single(store.Candidates("RU")).Pack);
        // Sweep returns the number of packs removed: none at 5 days, and the pack once Now+20
        // reaches ExpiresAt.
        Assert.Equal(0, store.Sweep("RU", PackLifecycle.Default, Now.AddDays(5), false));
        Assert.Equal(1, store.Sweep("RU", PackLifecycle.Default, Now.AddDays(20), false));
        Assert.Empty(store.Candidates("RU"));
        Directory.Delete(folder, true);
    }
}
