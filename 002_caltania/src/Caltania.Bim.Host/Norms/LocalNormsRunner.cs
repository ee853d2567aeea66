using Caltania.Bim.Contracts;
using Caltania.Bim.Findings.V2;
using Caltania.Bim.Inventory;
using Caltania.Bim.Inventory.V2;
using Caltania.Bim.Presentation.Norms;
using Caltania.Bim.Rules;
using Caltania.Diagnostics;
using Caltania.Foundation;
using Caltania.Rules.Engine;
using Caltania.Rules.Engine.Packs;
using Caltania.Rules.V1;
using Resources;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Caltania.Bim.Host.Norms;

/// <summary>
/// The Revit host's norms runtime, paid or open: refresh the licensed pack if
/// its ceiling has come due and the server is within reach, then evaluate the
/// inventory against whichever valid pack is current for the market.
/// </summary>
public sealed class LocalNormsRunner : ILocalNormsCheck, INormsPackPreview
{
	/// <summary>
	/// The refresh happened, but the server will not renew: the pack this
	/// client holds belongs to a licence that has gone, so neither the pack nor
	/// the verify key it unlocks stays on this machine.
	/// </summary>
	public const string Unpaid = "pack/unpaid";

	public static readonly LogEvent LocalDone = new LogEvent(1010, StringTable.ResourceString3807());
	public static readonly LogEvent LocalRefused = new LogEvent(1011, StringTable.ResourceString3808());
	public static readonly LogEvent PackLife = new LogEvent(1017, StringTable.ResourceString3809());

	private readonly WorkFolder folder;
	private readonly IRulePackServer server;
	private readonly LocalPackStore store;
	private readonly IReadOnlyDictionary<string, byte[]> trustedKeys;
	private readonly Log log;
	private readonly Func<DateTimeOffset>? clock;
	private readonly RulePack? openSet;
	private readonly LicenceHolder? licence;
	private readonly bool deleteLicencedFiles;
	private readonly CheckOptions options;
	private readonly SemaphoreSlim refreshing = new(1, 1);

	// Whether the licence presently in hand is one the server refused as
	// unpaid.
	private volatile bool unpaid;

	/// <param name="market">The market this session checks.</param>
	/// <param name="folder">Where the model's inventory package is read from.</param>
	/// <param name="server">How the pack carrier keeps the pack current.</param>
	/// <param name="store">The pack cache, shared with the add-in.</param>
	/// <param name="trustedKeys">The development verify keys.</param>
	/// <param name="log">The host's own log.</param>
	/// <param name="clock">
	/// The time source, defaulting to the system clock. Injected so a test can
	/// pass the moment's expiry without waiting it out.
	/// </param>
	/// <param name="openSet">
	/// The open minimum standard, or null when there is none. When the paid
	/// path cannot stand for this model, the open path runs instead.
	/// </param>
	/// <param name="licence">The licence holder, or null when none is held.</param>
	/// <param name="textLanguage">
	/// Which locale the finding text is written for; null leaves the rules'
	/// own default in place.
	/// </param>
	public LocalNormsRunner(
		string market,
		WorkFolder folder,
		IRulePackServer server,
		LocalPackStore store,
		IReadOnlyDictionary<string, byte[]> trustedKeys,
		Log log,
		Func<DateTimeOffset>? clock = null,
		RulePack? openSet = null,
		LicenceHolder? licence = null,
		PackLifecycle? lifecycle = null,
		bool deleteLicencedFiles = true,
		string? textLanguage = null
	)
	{
		this.folder = folder;
		this.server = server;
		this.store = store;
		this.trustedKeys = trustedKeys;
		this.log = log;
		this.clock = clock;
		this.openSet = openSet;
		this.licence = licence;
		this.deleteLicencedFiles = deleteLicencedFiles;
		options = new CheckOptions
		{
			MaxElementsPerFinding = int.MaxValue,
			Languages = textLanguage is null
				? Array.Empty<string>()
				: new[] { textLanguage, StringTable.ResourceString8() },
		};
		Market = market;
		Lifecycle = lifecycle ?? PackLifecycle.Default;
	}

	/// <summary>The check options every run here applies.</summary>
	internal CheckOptions GetCheckOptions() => options;

	/// <summary>The market this runner checks.</summary>
	public string Market { get; }

	/// <summary>The cached-pack lifecycle this runner applies.</summary>
	public PackLifecycle Lifecycle { get; }

	/// <summary>True while the server refuses renewal as unpaid.</summary>
	public bool IsUnpaid => unpaid;

	private DateTimeOffset Now() => (clock ?? (() => DateTimeOffset.UtcNow))();

	/// <summary>Refresh the cached licensed pack now, if its ceiling is due.</summary>
	/// <returns>What the refresh found; see <see cref="RefreshOutcome" />.</returns>
	public async Task<RefreshOutcome> RefreshAsync(CancellationToken cancellation)
		=> (await RefreshPackAsync(cancellation).ConfigureAwait(false)).Outcome;

	/// <summary>
	/// One refresh attempt, together with the pack it fetched when it fetched
	/// one; null whenever no fetch was made or its result came to nothing.
	/// The check needs that pack in hand, so it arrives here rather than
	/// having to be read back off the cache.
	/// </summary>
	private async Task<(RefreshOutcome Outcome, SignedRulePack? Fetched)> RefreshPackAsync(
		CancellationToken cancellation
	)
	{
		await refreshing.WaitAsync(cancellation).ConfigureAwait(false);
		try
		{
			DateTimeOffset now = Now();
			// Tidied unconditionally.
			store.Sweep(Market, Lifecycle, now, deleteLicencedFiles);
			// A verify key whose last grant has outlived the ceiling is
			// forgotten, so the refresh below can take one again.
			if (licence?.Current is not null && Lifecycle.KeyOutlived(licence.LastGrant, now))
			{
				licence.Forget();
				log.Info(
					PackLife,
					StringTable.ResourceString4198(),
					(StringTable.ResourceString4199(), Lifecycle.CeilingDays)
				);
			}
			if (!server.CanAsk)
			{
				return (RefreshOutcome.NotAsked, null);
			}
			if (Lifecycle.Decide(store.Held(Market), now) is PackLifecycle.RenewalKind.Keep)
			{
				return (RefreshOutcome.Kept, null);
			}

			Result<SignedRulePack?> fetched = await server
				.RequestAsync(Market, StringTable.ResourceString930(), cancellation)
				.ConfigureAwait(false);
			if (!fetched.TryGetValue(out SignedRulePack? pack, out Failure failure))
			{
				if (PackLifecycle.IsUnpaid(failure.Code))
				{
					// The pack this client is holding has to go as well: a
					// client that stopped paying has no business keeping one
					// it cannot be re-issued, and evaluating the model against
					// it would keep giving the licensee the paid result for
					// free. The open pack served now in its place is one every
					// client holds.
					store.Purge(Market, deleteLicencedFiles, StringTable.ResourceString4200());
					licence?.Forget();
					unpaid = true;
					log.Warn(
						PackLife,
						StringTable.ResourceString4201(),
						(StringTable.ResourceString92(), failure.Code)
					);
					return (RefreshOutcome.Unpaid, null);
				}
				log.Info(
					PackLife,
					StringTable.ResourceString4202(),
					(StringTable.ResourceString92(), failure.Code)
				);
				return (RefreshOutcome.Offline, null);
			}
			unpaid = false;
			if (pack is null)
			{
				// Up to date: the held pack stays.
				return (RefreshOutcome.Kept, null);
			}

			// What came down must open with the keys this client holds before
			// it takes the place of what is there. A corrupt or foreign answer
			// keeps the pack in hand, because taking it would destroy the only
			// copy of a renewal the client could have kept using until expiry.
			DateTimeOffset openedAt = Now();
			try
			{
				RulePacks.Open(
					pack,
					trustedKeys,
					Expectations(),
					openedAt,
					Keys(),
					LicencePackCipher.Instance,
					Lifecycle
				);
			}
			catch (RulePackException error)
			{
				log.Warn(
					LocalRefused,
					StringTable.ResourceString4203(),
					(StringTable.ResourceString92(), error.Code)
				);
				return (RefreshOutcome.Offline, null);
			}
			store.Save(Market, pack, openedAt);
			// The renewal is what proves the client's grant good, and only once
			// it has verified.
			licence?.MarkGrant(openedAt);
			log.Info(PackLife, StringTable.ResourceString4204(), (StringTable.ResourceString993(), Market));
			return (RefreshOutcome.Renewed, pack);
		}
		finally
		{
			refreshing.Release();
		}
	}

	/// <summary>The pack expectations every open here checks against.</summary>
	/// <remarks>
	/// Factored because both the open in <see cref="RefreshAsync" /> and the
	/// evaluating paths need the same market and the same read of the
	/// licence.
	/// </remarks>
	private PackExpectations Expectations() =>
		new()
		{
			Market = Market.ToUpperInvariant(),
			LicenseFingerprint = licence?.Current?.Fingerprint ?? StringTable.ResourceString930(),
		};

	/// <summary>The pack keys: only the acquired pack key, when one is held.</summary>
	private IPackKeyProvider Keys() => (IPackKeyProvider?)licence?.Current ?? NoPackKeys.Instance;

	/// <summary>
	/// Check the run's inventory against the current valid pack for the
	/// market, or against the open set when none is held or none opens.
	/// </summary>
	/// <remarks>
	/// Caches go in age order newest first; the first that opens runs.
	/// </remarks>
	public async Task<LocalNormsOutcome> CheckAsync(string runId, CancellationToken cancellation)
	{
		Stopwatch timer = Stopwatch.StartNew();
		try
		{
			string? directory = folder.Resolve(runId);
			string? packPath =
				directory is null ? null : Path.Combine(directory, StringTable.ResourceString1172());
			if (packPath is null || !File.Exists(packPath))
			{
				return Answer(
					StringTable.ResourceString1169(),
					StringTable.ResourceString930(),
					StringTable.ResourceString4191()
				);
			}
			Result<InventoryPackage> decoded = ContractCodec.FromBinary<InventoryPackage>(
				File.ReadAllBytes(packPath),
				ReadLimits.Report,
				StringTable.ResourceString1942()
			);
			if (!decoded.TryGetValue(out InventoryPackage package, out Failure error))
			{
				return Answer(
					error.Code,
					StringTable.ResourceString930(),
					error.Detail ?? StringTable.ResourceString930()
				);
			}

			(RefreshOutcome outcome, SignedRulePack? fetched) = await RefreshPackAsync(cancellation)
				.ConfigureAwait(false);
			if (outcome == RefreshOutcome.Unpaid || unpaid)
			{
				return OpenFallback(
					package,
					StringTable.ResourceString1941(),
					StringTable.ResourceString1135(),
					StringTable.ResourceString4192(),
					timer
				);
			}
			List<PackCandidate> candidates = new();
			if (fetched is not null)
			{
				candidates.Add(
					new PackCandidate(
						fetched,
						StringTable.ResourceString1135(),
						StringTable.ResourceString1135(),
						Now()
					)
				);
			}
			candidates.AddRange(store.Candidates(Market).OrderByDescending(c => c.CachedAt));
			if (candidates.Count == 0)
			{
				return OpenFallback(
					package,
					StringTable.ResourceString1927(),
					StringTable.ResourceString930(),
					StringTable.ResourceString4193(),
					timer
				);
			}

			DateTimeOffset now = Now();
			PackExpectations expectations = Expectations();
			IPackKeyProvider keys = Keys();
			LocalNormsResult? firstRefusal = null;
			PackCandidate? firstRefused = null;
			foreach (PackCandidate candidate in candidates)
			{
				LocalNormsResult run = LocalNorms.Check(
					candidate.Pack,
					candidate.Origin,
					package,
					trustedKeys,
					expectations,
					now,
					keys: keys,
					cipher: LicencePackCipher.Instance,
					lifecycle: Lifecycle,
					options: options
				);
				if (run.Ran)
				{
					PackInfo info = run.Pack!;
					ReportSummary summary = run.Report!.Summary;
					log.Info(
						LocalDone,
						StringTable.ResourceString4194(),
						(StringTable.ResourceString993(), info.Market),
						(StringTable.ResourceString1080(), info.DataVersion),
						(StringTable.ResourceString1111(), info.KeyId),
						(StringTable.ResourceString3043(), info.Origin),
						(
							StringTable.ResourceString4195(),
							info.ExpiresAt.ToString(StringTable.ResourceString2208(), CultureInfo.InvariantCulture)
						),
						(StringTable.ResourceString2478(), summary.RulesChecked),
						(StringTable.ResourceString2477(), summary.RulesTotal),
						(StringTable.ResourceString2202(), summary.Violated),
						(StringTable.ResourceString2203(), summary.Review),
						(StringTable.ResourceString2479(), summary.NoData),
						(StringTable.ResourceString2205(), summary.Ok),
						(StringTable.ResourceString1176(), timer.ElapsedMilliseconds)
					);
					return new LocalNormsOutcome(
						run.Report,
						new NormsPackLabel(
							info.Market,
							info.DataVersion,
							info.IssuedAt,
							info.ExpiresAt,
							info.KeyId,
							info.Origin,
							Basis: false,
							Development: PackTrust.IsDevelopmentKey(info.KeyId)
						),
						null,
						null
					);
				}
				log.Info(
					LocalRefused,
					StringTable.ResourceString4196(),
					(StringTable.ResourceString3043(), candidate.Origin),
					(StringTable.ResourceString92(), run.Refusal),
					(StringTable.ResourceString3803(), run.Detail)
				);
				firstRefusal ??= run;
				firstRefused ??= candidate;
			}
			return OpenFallback(
				package,
				firstRefusal!.Refusal,
				firstRefused!.Origin,
				firstRefusal.Detail,
				timer
			);
		}
		catch (Exception error)
		{
			log.Error(LocalRefused, error, StringTable.ResourceString4197());
			return LocalNormsOutcome.Failed(StringTable.ResourceString1943());
		}
		finally
		{
			folder.Delete(runId);
		}
	}

	/// <summary>
	/// When no licensed pack can run, check against the open set if one is
	/// held and the refusal is one it may stand in for; otherwise refuse.
	/// </summary>
	private LocalNormsOutcome OpenFallback(
		InventoryPackage package,
		string refusal,
		string origin,
		string? detail,
		Stopwatch timer
	)
	{
		if (licence?.Current is null && refusal == StringTable.ResourceString1934())
		{
			refusal = StringTable.ResourceString1936();
		}
		if (openSet is null || !refusal.StartsWith(StringTable.ResourceString3801(), StringComparison.Ordinal))
		{
			return Answer(refusal, origin, detail);
		}
		log.Info(
			LocalRefused,
			StringTable.ResourceString3802(),
			(StringTable.ResourceString92(), refusal),
			(StringTable.ResourceString3043(), origin),
			(StringTable.ResourceString3803(), detail)
		);
		LocalNormsResult run = LocalNorms.CheckOpen(
			openSet,
			openSet.Ruleset.Version,
			package,
			null,
			GetCheckOptions()
		);
		if (!run.Ran)
		{
			return Answer(run.Refusal, StringTable.ResourceString2443(), run.Detail);
		}
		ReportSummary summary = run.Report!.Summary;
		log.Info(
			LocalDone,
			StringTable.ResourceString3804(),
			(StringTable.ResourceString993(), openSet.Market),
			(StringTable.ResourceString1080(), openSet.Ruleset.Version),
			(StringTable.ResourceString3043(), StringTable.ResourceString2443()),
			(StringTable.ResourceString3805(), StringTable.ResourceString2119()),
			(StringTable.ResourceString2478(), summary.RulesChecked),
			(StringTable.ResourceString2477(), summary.RulesTotal),
			(StringTable.ResourceString2202(), summary.Violated),
			(StringTable.ResourceString2203(), summary.Review),
			(StringTable.ResourceString2479(), summary.NoData),
			(StringTable.ResourceString2205(), summary.Ok),
			(StringTable.ResourceString1176(), timer.ElapsedMilliseconds)
		);
		PackInfo info = run.Pack!;
		return new LocalNormsOutcome(
			run.Report,
			new NormsPackLabel(
				info.Market,
				info.DataVersion,
				info.IssuedAt,
				info.ExpiresAt,
				info.KeyId,
				info.Origin,
				Basis: true,
				Development: false
			),
			null,
			refusal
		);
	}

	/// <summary>Log the refusal and answer with it.</summary>
	private LocalNormsOutcome Answer(string? refusal, string origin, string? detail)
	{
		log.Warn(
			LocalRefused,
			StringTable.ResourceString3806(),
			(StringTable.ResourceString92(), refusal),
			(StringTable.ResourceString3043(), origin),
			(StringTable.ResourceString3803(), detail)
		);
		return LocalNormsOutcome.Failed(refusal);
	}

	/// <summary>
	/// The pack a check would run on now, without running it: the newest held
	/// pack that opens, else the open set, else null.
	/// </summary>
	public NormsPackLabel? Preview()
	{
		foreach (PackCandidate candidate in store.Candidates(Market).OrderByDescending(c => c.CachedAt))
		{
			try
			{
				PackHeader header = RulePacks.Open(candidate.Pack, trustedKeys, Expectations(), Now(), Keys(),
					LicencePackCipher.Instance, Lifecycle).Header;
				return new NormsPackLabel(header.Market, header.DataVersion, header.IssuedAt, header.ExpiresAt,
					header.KeyId, candidate.Origin, false, PackTrust.IsDevelopmentKey(header.KeyId));
			}
			catch (RulePackException)
			{
			}
		}
		return openSet is null ? null : new NormsPackLabel(openSet.Market, openSet.Ruleset.Version,
			DateTimeOffset.MinValue, DateTimeOffset.MaxValue, string.Empty, StringTable.ResourceString2443(), true, false);
	}

	public enum RefreshOutcome
	{
		NotAsked,
		Kept,
		Renewed,
		Unpaid,
		Offline,
	}
}
