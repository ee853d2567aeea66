/*
 * Turns a market's or provider module's JSON directory into a contract-checked RulePack, seals it
 * into a signed wrapper, and opens such a wrapper back into the file layout the analyzer loads.
 * Sealing encodes the pack as protobuf bytes. It optionally encrypts them with a fresh AES key
 * wrapped to one licence, pins the stored bytes by SHA-256 in a header, and signs only that header
 * with Ed25519. Opening validates the wrapper, hands the raw parts to RulePackGate.Open with
 * DecodeHeader and a payload decoder, and then applies the lifecycle ceiling to licensed packs
 * that carry norm requirements. Decoded payloads go back through ToFiles, so the file paths match
 * what LoadMarketPack reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Caltania.Bim.Contracts;
using Caltania.Rules.Engine.Packs;
using Caltania.Rules.Engine.Py;
using Caltania.Rules.Engine.Types;
using Caltania.Rules.V1;
using Google.Protobuf;

namespace Caltania.Bim.Rules;

/// <summary>Builds, seals, and opens signed rule packs.</summary>
/// <remarks>
/// <para>
/// Sealing reads the canonical market directories, encodes them into one payload pinned by its SHA-256,
/// optionally encrypts it to one client, and signs the header. Opening is a thin wrapper over
/// <see cref="RulePackGate.Open"/>, kept here so the seal and open contracts sit side by side.
/// </para>
/// </remarks>
public static class RulePacks
{
    /// <summary>The Format the header carries; anything else is refused.</summary>
    public const string Format = "caltania-rule-pack/1";

    /// <summary>The proto JSON reader used everywhere rule text enters the assembly.</summary>
    private static readonly JsonParser Json = new(JsonParser.Settings.Default);

    /// <summary>The proto JSON writer; names fields in proto (snake_case) style, defaults included.</summary>
    private static readonly JsonFormatter Formatter = new(JsonFormatter.Settings.Default
        .WithPreserveProtoFieldNames(true)
        .WithFormatDefaultValues(true));

    /// <summary>
    /// Any parse failure comes out as RulePackContractException, prefixed with the file name only
    /// rather than the full path. A missing file is not caught here, so File.ReadAllText's own
    /// exception propagates to the caller.
    /// </summary>
    private static T ReadJson<T>(string path)
        where T : IMessage<T>, new()
    {
        T message;
        try
        {
            message = Json.Parse<T>(File.ReadAllText(path, new System.Text.UTF8Encoding(false)));
        }
        catch (InvalidProtocolBufferException ex)
        {
            throw new RulePackContractException(Path.GetFileName(path) + ": " + ex.Message, ex);
        }
        catch (InvalidJsonException ex)
        {
            throw new RulePackContractException(Path.GetFileName(path) + ": " + ex.Message, ex);
        }

        // A message can parse as JSON and still break the contract, so every read is also
        // validated before it is returned.
        Refuse(message, Path.GetFileName(path));

        return message;
    }

    /// <summary>
    /// Only the first five violations go into the message. The path argument is just a label;
    /// callers also pass "pack" or a whole sentence.
    /// </summary>
    private static void Refuse(IMessage message, string path)
    {
        IReadOnlyList<ContractViolation> violations = ContractValidator.Validate(message);
        if (violations.Count > 0)
        {
            throw new RulePackContractException(
                path + ": " + string.Join("; ", violations.Take(5)));
        }
    }

    // ----- seal (dev side) -------------------------------------------------

    /// <summary>Load one market's canonical directory into its wire form.</summary>
    /// <param name="marketsRoot">The <c>rules/markets</c> directory.</param>
    /// <param name="market">The market id, whose subdirectory holds the files.</param>
    public static RulePack FromDirectory(string marketsRoot, string market)
    {
        // The market's files live under marketsRoot/market, while the inventory schema is shared
        // and read from marketsRoot itself.
        return LoadMarketPack(marketsRoot, market, Path.Combine(marketsRoot, market));
    }

    /// <summary>Load one provider module's canonical directory into its wire form.</summary>
    /// <remarks>
    /// The module's directory is loaded like a market's; its <c>module.json</c> must name the same market
    /// and module, and is stamped on the pack as its <see cref="MarketModule"/> identity.
    /// </remarks>
    public static RulePack FromModuleDirectory(string marketsRoot, string market, string module)
    {
        string dir = Path.Combine(marketsRoot, market, "modules", module);
        MarketModule identity = ReadJson<MarketModule>(Path.Combine(dir, "module.json"));
        // Both ids must match the directory exactly (ordinal). For example, a module.json
        // declaring "x/y" inside markets/x/modules/z throws.
        if (identity.Market != market || identity.Module != module)
        {
            throw new RulePackContractException(
                "module.json declares module '" + identity.Market + "/" + identity.Module +
                "' but the directory is '" + market + "/" + module + "'");
        }

        RulePack pack = LoadMarketPack(marketsRoot, market, dir);
        // The pack is validated again because LoadMarketPack validated it before the module
        // identity was stamped on it.
        pack.Module = identity;
        Refuse(pack, "pack");
        return pack;
    }

    /// <summary>
    /// market.json and the shared inventory_schema.json are required. Each optional group is
    /// switched on by whether one file exists. Once that file exists, its sibling files become
    /// required and throw when absent.
    /// </summary>
    private static RulePack LoadMarketPack(string marketsRoot, string market, string dir)
    {
        RulePack pack = new()
        {
            Market = market,
            Ruleset = ReadJson<MarketRuleset>(Path.Combine(dir, "market.json")),
            InventorySchema = ReadJson<InventorySchema>(Path.Combine(marketsRoot, "inventory_schema.json")),
        };

        if (File.Exists(Path.Combine(dir, "audits.json")))
        {
            pack.Audits = ReadJson<MarketAudits>(Path.Combine(dir, "audits.json"));
        }

        if (File.Exists(Path.Combine(dir, "rules", "rules.json")))
        {
            pack.Rules = ReadJson<MarketRules>(Path.Combine(dir, "rules", "rules.json"));
            pack.Thresholds = ReadJson<MarketThresholds>(Path.Combine(dir, "rules", "thresholds.json"));
            pack.Facts = ReadJson<MarketFacts>(Path.Combine(dir, "rules", "facts.json"));
        }

        // Only languages listed in the ruleset are loaded, and a listed language without a file is
        // skipped silently. Text files for languages that are not listed are ignored.
        foreach (string language in pack.Ruleset.TextLanguages)
        {
            if (File.Exists(Path.Combine(dir, "rules", "texts." + language + ".json")))
            {
                pack.Texts.Add(ReadJson<MarketTexts>(Path.Combine(dir, "rules", "texts." + language + ".json")));
            }
        }

        if (File.Exists(Path.Combine(dir, "norms", "requirements.json")))
        {
            pack.Requirements = ReadJson<NormRequirements>(Path.Combine(dir, "norms", "requirements.json"));
            pack.Documents = ReadJson<NormDocuments>(Path.Combine(dir, "norms", "documents.json"));

            // The map key keeps the edition's '/'-separated name, and only the read path is
            // converted to the OS separator. ToFiles rebuilds "norms/clauses/" + key from it. Two
            // editions naming the same clauses file share one entry.
            foreach (NormEdition edition in pack.Documents.Documents.SelectMany(static d => d.Editions))
            {
                pack.Clauses[edition.Clauses] =
                    ReadJson<NormClauses>(Path.Combine(dir, "norms", "clauses",
                        edition.Clauses.Replace('/', Path.DirectorySeparatorChar)));
            }

            if (File.Exists(Path.Combine(dir, "norms", "ifc_reconciliation.json")))
            {
                pack.Reconciliation =
                    ReadJson<NormReconciliation>(Path.Combine(dir, "norms", "ifc_reconciliation.json"));
            }

            // Vocabulary files are not packed, only a digest per document language. The digest is
            // taken over PyJson's re-serialized text rather than the raw file bytes, so it follows
            // that output form.
            foreach (string language in pack.Documents.Documents.Select(static d => d.Language).Distinct(StringComparer.Ordinal))
            {
                string path = Path.Combine(dir, "norms", "vocabulary." + language + ".json");
                if (File.Exists(path))
                {
                    pack.VocabularySha256[language] = Sha256Hex(Sha256(new UTF8Encoding(false)
                        .GetBytes(Caltania.Rules.Engine.Py.PyJson.Dumps(
                            Caltania.Rules.Engine.Py.PyJson.Parse(File.ReadAllBytes(path)), true))));
                }
            }
        }

        // A final whole-pack check covers the cross-file rules that single-file validation cannot
        // see.
        Refuse(pack, "pack");
        return pack;
    }

    /// <summary>Seal a pack: sign its header, payload pin, licence, and attribution.</summary>
    /// <remarks>
    /// The payload is the proto encoding of the <see cref="RulePack"/>. When a licence public key is given
    /// it is encrypted to that client (AES-256-GCM with a random key, the key wrapped to the licence), so
    /// copies of the file are inert elsewhere and the licence is required to open it.
    /// </remarks>
    public static SignedRulePack Seal(RulePack pack, PackSeal seal, byte[] signingSeed)
    {
        // With no licence key, the payload is stored unencrypted.
        return Seal(pack, seal, signingSeed, null);
    }

    /// <summary>Seal a pack, optionally encrypting it to one client's licence public key.</summary>
    public static SignedRulePack Seal(RulePack pack, PackSeal seal, byte[] signingSeed, byte[]? licencePublic)
    {
        if (pack is null)
        {
            throw new ArgumentNullException(nameof(pack));
        }
        if (seal is null)
        {
            throw new ArgumentNullException(nameof(seal));
        }

        byte[] plaintext = pack.ToByteArray();

        WrappedPackKey? wrapped = null;
        // Unencrypted packs carry an empty nonce, which the header stores as an empty ByteString.
        byte[] nonce = Array.Empty<byte>();
        byte[] payload;
        if (licencePublic is null)
        {
            payload = plaintext;
        }
        else
        {
            // A 32-byte key for AES-256 and a 12-byte GCM nonce are drawn fresh on every seal. The
            // key is wrapped with the market as an extra argument and cleared once it is no longer
            // needed.
            byte[] packKey = PackCrypto.Random(32);
            nonce = PackCrypto.Random(12);
            payload = PackCrypto.Seal(packKey, nonce, plaintext, null);
            wrapped = LicenceKeys.Wrap(packKey, licencePublic, pack.Market);
            Array.Clear(packKey, 0, packKey.Length);
        }

        // PayloadSha256 and PayloadBytes describe the stored bytes, which are the ciphertext when
        // encrypted, so the pin can be checked before any decryption. The fingerprint comes from
        // licencePublic when encrypting and from the seal otherwise. The reconciliation digest is
        // over its proto encoding, or empty when absent. Module fields are empty for market packs.
        RulePackHeader header = new()
        {
            Format = Format,
            Market = pack.Market,
            DataVersion = pack.Ruleset.Version,
            KeyId = seal.KeyId,
            IssuedAt = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTimeOffset(seal.IssuedAt),
            NotBefore = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTimeOffset(seal.NotBefore),
            ExpiresAt = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTimeOffset(seal.ExpiresAt),
            PayloadSha256 = Sha256Hex(Sha256(payload)),
            PayloadBytes = payload.Length,
            Encryption = wrapped is null ? PackEncryption.None : PackEncryption.Aes256GcmLicense,
            Nonce = ByteString.CopyFrom(nonce),
            WrappedKey = wrapped,
            LicenseFingerprint = wrapped is null
                ? seal.LicenseFingerprint
                : PackCrypto.LicenceFingerprint(licencePublic!),
            ReconciliationSha256 = pack.Reconciliation is null
                ? ""
                : Sha256Hex(Sha256(pack.Reconciliation.ToByteArray())),
            WatermarkId = seal.WatermarkId,
            Module = pack.Module?.Module ?? "",
            RequiresDataVersion = pack.Module?.RequiresDataVersion ?? "",
        };
        Refuse(header, "rule pack header is malformed");

        // The signature covers exactly these header bytes, which are stored verbatim. The payload
        // itself is not signed; it is bound to the signature only through the header's SHA-256
        // pin.
        byte[] headerBytes = header.ToByteArray();
        SignedRulePack signed = new()
        {
            KeyId = seal.KeyId,
            Header = ByteString.CopyFrom(headerBytes),
            Signature = ByteString.CopyFrom(Ed25519.Sign(signingSeed, headerBytes)),
            Payload = ByteString.CopyFrom(payload),
        };
        Refuse(signed, "pack");
        return signed;
    }

    // ----- open (client side) ----------------------------------------------

    /// <summary>Verify and decode a signed pack the way the client does.</summary>
    /// <remarks>
    /// This is <see cref="RulePackGate.Open"/> with the header, payload, and signed wrapper decoded into
    /// the types the gate speaks; the gate owns the trust ordering.
    /// </remarks>
    public static OpenedRulePack Open(
        SignedRulePack pack,
        IReadOnlyDictionary<string, byte[]> trustedKeys,
        PackExpectations expect,
        DateTimeOffset now,
        IPackKeyProvider? keys = null,
        IPackCipher? cipher = null,
        PackLifecycle? lifecycle = null)
    {
        // The flag is set inside the decoder callback, so it only becomes true if the gate
        // actually reached payload decoding.
        bool hasRequirements = false;
        OpenedRulePack opened = Open(
            pack,
            trustedKeys,
            expect,
            now,
            keys,
            cipher,
            bytes =>
            {
                DecodedPayload decoded = DecodePayload(bytes, out RulePack payload);
                hasRequirements = payload.Requirements is not null;
                return decoded;
            });

        // A pack counts as licensed if it is encrypted or carries a fingerprint. Unlicensed packs
        // and packs without norm requirements skip the ceiling check entirely.
        bool licensed = opened.Header.Encryption != PackEncryptions.None || !string.IsNullOrEmpty(opened.Header.LicenseFingerprint);
        if (hasRequirements && licensed)
        {
            // A null lifecycle falls back to PackLifecycle.Default. The ceiling is judged from the
            // header's issue time against the caller's clock.
            if ((lifecycle ?? PackLifecycle.Default).PastCeiling(opened.Header.IssuedAt, now))
            {
                throw new RulePackException(RejectedPack.LifecycleRefused,
                    "this build is past the window after which it no longer receives signed norm " +
                    "updates; refusing to open the signed pack");
            }
        }

        return opened;
    }

    private static OpenedRulePack Open(
        SignedRulePack? pack,
        IReadOnlyDictionary<string, byte[]> trustedKeys,
        PackExpectations expect,
        DateTimeOffset now,
        IPackKeyProvider? keys,
        IPackCipher? cipher,
        RulePackGate.PayloadDecoder decode)
    {
        if (pack is null)
        {
            // A null wrapper is reported as MissingPack with an empty message, before anything
            // else is inspected.
            throw new RulePackException(RejectedPack.MissingPack, "");
        }
        // Wrapper contract violations are reported as MalformedPayload, without listing them.
        if (ContractValidator.Validate(pack).Count > 0)
        {
            throw new RulePackException(RejectedPack.MalformedPayload,
                "signed rule pack is malformed");
        }

        return RulePackGate.Open(
            new SignedPackParts
            {
                KeyId = pack.KeyId,
                Header = pack.Header.ToByteArray(),
                Signature = pack.Signature.ToByteArray(),
                Payload = pack.Payload.ToByteArray(),
            },
            trustedKeys,
            DecodeHeader,
            decode,
            null,
            expect,
            now,
            keys,
            cipher);
    }

    /// <summary>Decode the header bytes the gate hands over into the provenance record.</summary>
    public static PackHeader DecodeHeader(byte[] bytes)
    {
        // A header that fails the contract, or whose Format differs from the constant, is rejected
        // as MalformedPayload.
        RulePackHeader received = RulePackHeader.Parser.ParseFrom(bytes);
        if (ContractValidator.Validate(received).Count > 0 || received.Format != Format)
        {
            throw new RulePackException(RejectedPack.MalformedPayload, "rule pack header is malformed");
        }
        return new PackHeader
        {
            Market = received.Market,
            DataVersion = received.DataVersion,
            KeyId = received.KeyId,
            IssuedAt = received.IssuedAt.ToDateTimeOffset(),
            NotBefore = received.NotBefore.ToDateTimeOffset(),
            ExpiresAt = received.ExpiresAt.ToDateTimeOffset(),
            PayloadSha256 = received.PayloadSha256,
            PayloadBytes = received.PayloadBytes,
            Encryption = received.Encryption switch
            {
                PackEncryption.None => PackEncryptions.None,
                PackEncryption.Aes256GcmLicense => PackEncryptions.Aes256GcmLicense,
                _ => PackEncryptions.Unspecified,
            },
            KeyRef = received.WrappedKey is { } wrapped
                ? PackEncryptions.WrappedKeyPrefix + Convert.ToBase64String(wrapped.ToByteArray())
                : received.KeyRef,
            Nonce = received.Nonce.ToByteArray(),
            LicenseFingerprint = received.LicenseFingerprint,
            ReconciliationDigest = received.ReconciliationSha256,
        };
    }

    /// <summary>Decode and validate decrypted payload bytes (the gate's decrypt step calls this).</summary>
    public static DecodedPayload DecodePayload(byte[] plaintext)
    {
        // This public overload exists for callers that need only the files and discards the parsed
        // pack.
        return DecodePayload(plaintext, out _);
    }

    private static DecodedPayload DecodePayload(byte[] plaintext, out RulePack pack)
    {
        // The payload is validated before unpacking, so ToFiles only ever sees contract-valid
        // packs when called from here.
        pack = RulePack.Parser.ParseFrom(plaintext);
        if (ContractValidator.Validate(pack).Count > 0)
        {
            throw new RulePackException(RejectedPack.MalformedPayload, "rule pack payload is malformed");
        }
        return ToFiles(pack);
    }

    /// <summary>Unpack a validated <see cref="RulePack"/> into the file paths the analyzer loader reads.</summary>
    /// <remarks>
    /// The paths are the canonical ones relative to the market directory, so the layout matches what
    /// <see cref="FromDirectory"/> reads.
    /// </remarks>
    public static DecodedPayload ToFiles(RulePack pack)
    {
        if (pack is null)
        {
            throw new ArgumentNullException(nameof(pack));
        }

        // Keys use '/' on every OS. AddJson skips null messages, so optional parts that are absent
        // simply produce no file.
        Dictionary<string, byte[]> files = new(StringComparer.Ordinal);
        AddJson("market.json", pack.Ruleset, files);
        AddJson("audits.json", pack.Audits, files);
        AddJson("rules/rules.json", pack.Rules, files);
        AddJson("rules/thresholds.json", pack.Thresholds, files);
        AddJson("rules/facts.json", pack.Facts, files);
        foreach (MarketTexts texts in pack.Texts)
        {
            // The file name comes from each Texts entry's own Language field, not from the
            // ruleset's language list.
            AddJson("rules/texts." + texts.Language + ".json", texts, files);
        }
        AddJson("norms/requirements.json", pack.Requirements, files);
        AddJson("norms/documents.json", pack.Documents, files);
        foreach (KeyValuePair<string, NormClauses> clauses in pack.Clauses)
        {
            AddJson("norms/clauses/" + clauses.Key, clauses.Value, files);
        }
        AddJson("norms/ifc_reconciliation.json", pack.Reconciliation, files);
        // The inventory schema is not emitted as a file. It goes through proto JSON, then a
        // PyValue tree, then InlineReferences, and is finally parsed into the engine's schema
        // type.
        Caltania.Rules.Engine.Inventory.InventorySchema schema = Caltania.Rules.Engine.Inventory.InventorySchema.Parse(
            InlineReferences(PyJson.Parse(Formatter.Format(pack.InventorySchema))));

        // The vocabulary digests are copied into a new ordinal dictionary keyed by language.
        return new DecodedPayload(
            files,
            pack.VocabularySha256.ToDictionary(
                static kv => kv.Key,
                static kv => kv.Value,
                StringComparer.Ordinal),
            schema);
    }

    /// <summary>Move the <c>additionalProperties</c> entries of the protobuf JSON into dependency order.</summary>
    internal static PyValue InlineReferences(PyValue value)
    {
        // The value must be a dict. Without an additionalProperties dict, the input is returned as
        // is.
        PyDict node = value.AsDict;
        if (!node.TryGet("additionalProperties", out PyValue extra) || extra.Kind != PyKind.Dict)
        {
            return value;
        }

        PyDict merged = new();
        HashSet<string> done = new(StringComparer.Ordinal);
        // Emit places any entry whose string "title" names another key after that key. For
        // example, {A:{title:"B"}, B:{}} comes out in the order B, A. The done set stops cycles:
        // if A's title is B and B's is A, Emit(A) recurses into B, whose call back into A returns,
        // so the order is B, A. A title naming an absent key is ignored.
        foreach (string key in extra.AsDict.Keys)
        {
            Emit(key);
        }
        foreach (string key in extra.AsDict.Keys)
        {
            if (!merged.ContainsKey(key))
            {
                merged.Set(key, extra.AsDict[key]);
            }
        }

        // The node is rebuilt in its original key order, with only additionalProperties replaced
        // by the reordered dict.
        PyDict result = new();
        foreach (string key in node.Keys)
        {
            result.Set(key, key == "additionalProperties" ? PyValue.Dict(merged) : node[key]);
        }
        return PyValue.Dict(result);

        void Emit(string key)
        {
            if (merged.ContainsKey(key) || !extra.AsDict.ContainsKey(key) || !done.Add(key))
            {
                return;
            }
            PyValue nested = extra.AsDict[key];
            if (nested.Kind == PyKind.Dict && nested.AsDict.TryGet("title", out PyValue title) &&
                title.Kind == PyKind.Str)
            {
                Emit(title.AsStr);
            }
            merged.Set(key, nested);
        }
    }

    // ----- helpers ---------------------------------------------------------

    private static void AddJson(string relative, IMessage? message, Dictionary<string, byte[]> files)
    {
        if (message is not null)
        {
            // Files are written as UTF-8 without a BOM, using proto field names with defaults
            // included, so every field is present in the output.
            files[relative] = new UTF8Encoding(false).GetBytes(Formatter.Format(message));
        }
    }

    private static byte[] Sha256(byte[] bytes)
    {
        // A fresh hasher is created and disposed for each call, so no instance is shared between
        // callers.
        using (SHA256 sha = SHA256.Create())
        {
            return sha.ComputeHash(bytes);
        }
    }

    private static string Sha256Hex(byte[] bytes)
    {
        // Lowercase, two hex digits per byte, in the invariant culture. A 32-byte digest gives 64
        // characters, and the byte 0x0A becomes "0a".
        return string.Concat(bytes.Select(static b => b.ToString("x2", System.Globalization.CultureInfo.InvariantCulture)));
    }
}
