using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using Google.Protobuf;

using Caltania.Bim.Contracts;
using Caltania.Bim.Rules;
using Caltania.Diagnostics;
using Caltania.Rules.V1;
using Caltania.Security;

namespace Caltania.Bim.Host.Norms;

/// <summary>
///     The standards cache on the workstation: the pack this machine holds, kept sealed in a
///     store per market, and the pack files deposited in the given folders.
/// </summary>
public sealed class LocalPackStore(string cacheFolder, IReadOnlyList<string> fileFolders,
        string entropy, Log log)
{
    /// <summary>The read limits for a pack, whether held in the store or read from a deposit.</summary>
    public static readonly ReadLimits PackLimits = new(17_825_792, 64, 4);

    public static readonly LogEvent
        CacheFailed = new(Id: 1012, Name: "The downloaded standard could not be read on this machine; the built-in checks are used instead"),
        PackDeleted = new(Id: 1016, Name: "A downloaded standard has been removed");

    public const string Extension = ".agpack";

    /// <summary>
    /// A stored record reads "agpack/2;&lt;unix seconds&gt;;&lt;base64 pack&gt;". A receipt at 90
    /// seconds past the epoch gives "agpack/2;90;" followed by the payload.
    /// </summary>
    private const string Prefix = "agpack/2;";

    private const string KeyFile = "key.bin";

    private readonly string _cacheFolder = cacheFolder;

    /// <summary>Where a global rule pack addressed to this machine may be waiting.</summary>
    public string CacheFolder => _cacheFolder;

    /// <summary>
    ///     Every pack this machine may use for the given market, the held pack first.
    /// </summary>
    public IReadOnlyList<PackCandidate> Candidates(string market)
    {
        var candidates = new List<PackCandidate>();

        if (this.Load(market) is { } held)
        {
            candidates.Add(new PackCandidate(held.Pack, CacheFolder, CacheFolder, held.ReceivedAt));
        }

        // Empty entries are skipped, and a folder listed twice (ignoring case) is read only once.
        foreach (var folder in fileFolders
            .Where(folder => !string.IsNullOrEmpty(folder))
            .Distinct(StringComparer.OrdinalIgnoreCase))
        {
            var path = Path.Combine(folder, market + Extension);

            if (!File.Exists(path))
            {
                continue;
            }

            var length = new FileInfo(path).Length;

            // An oversized deposit is skipped outright. Unlike an unparseable one, it adds no
            // candidate.
            if (length > PackLimits.MaxBytes)
            {
                continue;
            }

            var parsed = ContractCodec.FromBinary<SignedRulePack>(File.ReadAllBytes(path),
                PackLimits, OperationAddress.From<LocalPackStore>(nameof(Candidates)));

            if (parsed.TryGetValue(out var pack, out _))
            {
                candidates.Add(new PackCandidate(pack, folder, folder,
                    new DateTimeOffset(File.GetLastWriteTimeUtc(path), TimeSpan.Zero)));
            }
            else
            {
                // An unreadable file is still a pack LicenseGate can say "unread" about. Dropping
                // it used to read as the machine holding no pack at all.
                candidates.Add(new PackCandidate(new SignedRulePack(), folder, folder, null));
            }
        }

        return candidates;
    }

    public void Save(string market, SignedRulePack pack, DateTimeOffset receivedAt)
    {
        // ToUnixTimeSeconds drops sub-second precision. The invariant culture keeps the digits
        // parseable by Load on any locale.
        var line = Prefix + receivedAt.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture)
            + ';' + Convert.ToBase64String(pack.ToByteArray());

        var held = this.Store(market).Save(line);

        // A failed save is only logged, so Save never throws for it, and the earlier record may
        // still be what Load returns.
        if (!held.TryGetValue(out _, out var failure))
        {
            log.Warn(evt: CacheFailed,
                message: "The corporate standard could not be cached; the built-in checks remain in use", ("reason", failure.Code));
        }
    }

    /// <summary>The age of the pack this machine holds for the market, if any.</summary>
    public HeldPack? Held(string market)
    {
        if (this.Load(market) is not { } held)
        {
            return null;
        }

        return HeldOf(held.Pack, held.ReceivedAt);
    }

    /// <summary>Removes the held pack and, if asked, the licensed deposits for the market.</summary>
    public int Purge(string market, bool files, string reason)
    {
        var deleted = 0;

        // The one this machine signs with, and the deposits it came from, whether or not it is of age.
        if (File.Exists(Path.Combine(CacheFolder, market, KeyFile)))
        {
            this.Store(market).Erase();

            deleted++;
        }

        // This runs even without a key file, so an empty leftover market folder is cleared too.
        Prune(Path.Combine(CacheFolder, market));

        if (files)
        {
            // Deposits yields only readable, licensed packs. Unlicensed or unreadable deposits are
            // never removed here.
            foreach (var path in this.Deposits(market))
            {
                deleted += this.Delete(path) ? 1 : 0;
            }
        }

        if (deleted > 0)
        {
            log.Info(evt: PackDeleted,
                message: "Downloaded standards have been removed from this machine", ("market", market), ("reason", reason), ("files", deleted));
        }

        return deleted;
    }

    /// <summary>Removes the held pack and, if asked, the licensed deposits that the lifecycle decides to purge.</summary>
    public int Sweep(string market, PackLifecycle lifecycle, DateTimeOffset now, bool files)
    {
        var deleted = 0;

        // The pack this machine signs with.
        if (this.Load(market) is { } held && HeldOf(held.Pack, held.ReceivedAt) is { } current
            && lifecycle.Decide(current, now) == PackAction.Purge)
        {
            this.Store(market).Erase();

            Prune(Path.Combine(CacheFolder, market));

            deleted++;
        }

        // A deposit goes only on the lifecycle's own decision about its age.
        if (files)
        {
            foreach (var path in this.Deposits(market))
            {
                HeldPack? depositHeld;

                if (ReadPack(path) is { } pack)
                {
                    // A deposit's last-write time stands in for its receipt time.
                    depositHeld = HeldOf(pack, File.GetLastWriteTimeUtc(path));
                }
                else
                {
                    // A deposit whose pack went bad is not swept: "unreadable" and "of no age"
                    // must not be treated alike.
                    continue;
                }

                // A deposit whose header lacks issue or expiry times has no age and is kept.
                if (depositHeld is not null && lifecycle.Decide(depositHeld, now) == PackAction.Purge)
                {
                    deleted += this.Delete(path) ? 1 : 0;
                }
            }
        }

        if (deleted > 0)
        {
            log.Info(evt: PackDeleted,
                message: "Downloaded standards have been removed from this machine", ("market", market), ("reason", "aged out"), ("files", deleted));
        }

        return deleted;
    }

    /// <summary>The age of a pack, read from its clear header.</summary>
    public static HeldPack? HeldOf(SignedRulePack pack, DateTimeOffset? receivedAt)
    {
        try
        {
            var header = RulePackHeader.Parser.ParseFrom(pack.Header);

            if (header.IssuedAt is null || header.ExpiresAt is null)
            {
                return null; // Schema 2 always sets both; anything else is treated as no age rather than an unbounded one.
            }

            var issued = header.IssuedAt.ToDateTimeOffset();

            // Lifetime runs from when the standard was received, not from when it was issued.
            // Missing only for a pack never handed to Save, where the declared issue time is the
            // best there is.
            return new HeldPack(ReceivedAt: receivedAt ?? issued, IssuedAt: issued,
                ExpiresAt: header.ExpiresAt.ToDateTimeOffset());
        }
        catch (InvalidProtocolBufferException)
        {
            return null;
        }
    }

    /// <summary>
    ///     Whether the pack's header binds it to a licence: encrypted, fingerprinted or watermarked.
    /// </summary>
    public static bool IsLicenced(SignedRulePack pack)
    {
        try
        {
            var header = RulePackHeader.Parser.ParseFrom(pack.Header);

            // Any one of the three marks makes a pack licensed. A header that does not parse
            // counts as unlicensed, so its deposit is neither listed nor deleted.
            return header.Encryption != PackEncryption.None || header.LicenseFingerprint.Length > 0
                || header.WatermarkId.Length > 0;
        }
        catch (InvalidProtocolBufferException)
        {
            return false;
        }
    }

    /// <summary>The readable, licensed pack files for the market in the deposit folders.</summary>
    private IEnumerable<string> Deposits(string market)
    {
        // This is a lazy iterator: each file is read when enumeration reaches it, not when
        // Deposits is called.
        foreach (var folder in fileFolders
            .Where(folder => !string.IsNullOrEmpty(folder))
            .Distinct(StringComparer.OrdinalIgnoreCase))
        {
            var path = Path.Combine(folder, market + Extension);

            if (!File.Exists(path))
            {
                continue;
            }

            var pack = ReadPack(path);

            if (pack is not null && IsLicenced(pack))
            {
                yield return path;
            }
        }
    }

    /// <summary>
    ///     The pack in a deposit file, or null when the file is too large, cannot be read or does
    ///     not parse.
    /// </summary>
    private static SignedRulePack? ReadPack(string path)
    {
        try
        {
            // FileInfo.Length throws FileNotFoundException, an IOException, for a file that
            // vanished after the existence check. That is caught below.
            if (new FileInfo(path).Length > PackLimits.MaxBytes)
            {
                return null;
            }

            var parsed = ContractCodec.FromBinary<SignedRulePack>(File.ReadAllBytes(path),
                PackLimits, OperationAddress.From<LocalPackStore>(nameof(ReadPack)));

            return parsed.TryGetValue(out var pack, out _) ? pack : null;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            return null;
        }
    }

    private bool Delete(string path)
    {
        try
        {
            // File.Delete does not throw for a missing file, so a file already gone still counts
            // as removed.
            File.Delete(path);

            return true;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            log.Warn(evt: PackDeleted, message: "A downloaded standard could not be removed from this machine", ("exception", ex.GetType().Name));

            return false;
        }
    }

    /// <summary>
    /// A new store is built per call. Its name joins entropy and market, so each market is sealed
    /// separately.
    /// </summary>
    private SecretStore Store(string market) =>
        new(Path.Combine(CacheFolder, market), "caltania-pack-holder" + entropy + "-" + market, log);

    /// <summary>Removes the market folder once nothing is left in it.</summary>
    private static void Prune(string folder)
    {
        try
        {
            // Directory.Delete without recursion needs an empty folder, hence the check first.
            if (Directory.Exists(folder) && !Directory.EnumerateFileSystemEntries(folder).Any())
            {
                Directory.Delete(folder);
            }
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // A folder that cannot be removed stays where it is.
        }
    }

    /// <summary>The pack held in the market's store, with the time it was received.</summary>
    private (SignedRulePack Pack, DateTimeOffset? ReceivedAt)? Load(string market)
    {
        try
        {
            var stored = this.Store(market).Load();

            // An empty record is treated the same as no record.
            if (stored is null || stored.Length == 0)
            {
                return null;
            }

            // A record without the prefix carries no receipt time.
            DateTimeOffset? receivedAt = null;

            if (stored.StartsWith(Prefix, StringComparison.Ordinal))
            {
                // With count 3 everything after the second ';' stays in the payload. The base64
                // alphabet has no ';' anyway.
                var parts = stored.Split([';'], count: 3);

                if (parts.Length != 3)
                {
                    return null;
                }

                // A receipt time that does not parse leaves receivedAt null, and the pack is still
                // loaded. HeldOf then counts its age from the issue time.
                if (long.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var unix))
                {
                    // This throws ArgumentOutOfRangeException for seconds outside the
                    // DateTimeOffset range. The catch below turns that into no held pack.
                    receivedAt = DateTimeOffset.FromUnixTimeSeconds(unix);
                }

                stored = parts[2];
            }

            var parsed = ContractCodec.FromBinary<SignedRulePack>(Convert.FromBase64String(stored),
                PackLimits, OperationAddress.From<LocalPackStore>(nameof(Load)));

            // A payload that decodes but does not parse is dropped without a warning. Only format
            // and range errors are logged.
            return parsed.TryGetValue(out var pack, out _) ? (pack, receivedAt) : null;
        }
        catch (Exception ex) when (ex is FormatException or ArgumentOutOfRangeException)
        {
            // One pack that cannot be read must behave as no pack at all.
            log.Warn(evt: CacheFailed, message: "The stored standard could not be read; the built-in checks are used instead", ("exception", ex.GetType().Name));

            return null;
        }
    }
}
