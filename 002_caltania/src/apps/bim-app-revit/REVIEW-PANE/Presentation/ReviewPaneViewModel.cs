using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Caltania.Bim.Account;
using Caltania.Bim.Consent;
using Caltania.Bim.Findings;
using Caltania.Bim.Findings.V2;
using Caltania.Bim.Ids.V1;
using Caltania.Bim.Inventory;
using Caltania.Bim.Markets;
using Caltania.Bim.Presentation.Ids;
using Caltania.Bim.Presentation.Norms;
using Caltania.Foundation;
using Caltania.Localization;
using Caltania.Presentation.Wpf;
using Resources;

namespace Caltania.Bim.Presentation;

/// <summary>
///     The add-in window's ViewModel: collect the model data, show the consent first, then check
///     the collected data. Binds the resource-backed <see cref="UiStrings"/> and the caller's language
///     preference, and reports back through the caller's UI-thread dispatcher, so this class has no
///     dependency on Revit.
/// </summary>
public sealed class ReviewPaneViewModel : ObservableObject, IDisposable
{
	/// <summary>How many locally picked IDS checks stay in a session.</summary>
	public const int MaxLocalIdsFiles = 5;

	private readonly IModelExporter exporter;

	private readonly LanguagePreference preference;

	private readonly Action<Action> dispatch;

	private bool collecting;

	private string status = string.Empty;

	private string languageHint = string.Empty;

	private LanguageChoice selected;

	/// <summary>True until the constructor has picked the starting language.</summary>
	private bool initializing = true;

	private readonly IModelNavigator navigator;

	private readonly IWebLauncher web;

	private readonly Uri openWeb;

	private FindingsViewModel findings;

	private readonly IConsent consent;

	private bool needsConsent;

	private readonly ICheckBackend backend;

	/// <summary>
	/// Shared by all background work; cancelled and disposed in Dispose.
	/// </summary>
	private readonly CancellationTokenSource lifetime = new();

	/// <summary>The run waiting for its upload.</summary>
	private string planId;

	private bool needsSignIn;

	/// <summary>True while an upload or a local norms check runs.</summary>
	private bool checkBusy;

	private readonly IIdsRunner ids;

	private FindingsReport lastReport;

	private IReadOnlyList<IdsFileCheck> sessionIds = [];

	private IReadOnlyList<IdsFileCheck> localIdsFiles = [];

	private bool idsBusy;

	/// <summary>True when the status line belongs to an action and shows beside the findings.</summary>
	private bool actionStatus;

	/// <summary>Element names this session; written once per handoff on the UI thread.</summary>
	private IReadOnlyDictionary<string, string> names =
		new Dictionary<string, string>(StringComparer.Ordinal);

	/// <summary>The open model's own name, for the output file name.</summary>
	private string modelName;

	private readonly ILocalNormsCheck localNorms;

	private readonly NormsModeStore normsMode;

	private readonly IReportSaver reportSaver;

	private NormsPackLabel lastPack;

	/// <summary>True when a successful sign-in should run the collection again.</summary>
	private bool collectAfterSignIn;

	private bool useCabinet;

	private bool settingsOpen = true;

	/// <summary>The market choices the local check offers, one row per market.</summary>
	private readonly IReadOnlyList<NormsCountryChoice> countries;

	public ReviewPaneViewModel(
		BimMarket market,
		UiStrings strings,
		IModelExporter exporter,
		LanguagePreference preference,
		string version,
		Action<Action> onUiThread,
		IModelNavigator navigator = null,
		IWebLauncher web = null,
		IConsent consent = null,
		ICheckBackend backend = null,
		IIdsRunner ids = null,
		ILocalNormsCheck localNorms = null,
		NormsModeStore normsMode = null,
		IReportSaver reportSaver = null)
	{
		this.backend = backend;
		this.localNorms = localNorms;
		this.normsMode = normsMode ?? new NormsModeStore(null);
		useCabinet = this.normsMode.UseCabinet;
		// Built once. Empty when the checker offers no market choice, which hides the market
		// picker.
		countries = localNorms is INormsMarketChoice choice
			? choice.Markets.Select(m => new NormsCountryChoice(m, CountryName(strings, m))).ToList()
			: new List<NormsCountryChoice>();
		this.reportSaver = reportSaver;
		this.ids = ids;
		this.consent = consent ?? new MemoryConsent(true);
		needsConsent = !this.consent.IsGiven;
		this.navigator = navigator ?? NullNavigator.Instance;

		// Unsubscribed in Dispose.
		if (this.navigator is IModelNavigationReport report)
			report.Shown += ReportShown;

		this.web = web ?? NullNavigator.Instance;
		openWeb = market.Platform.AppUrl;
		this.exporter = exporter;
		this.preference = preference;
		dispatch = onUiThread;
		this.strings = strings;
		// Every public field of UiKeys must be a string constant, because GetRawConstantValue
		// throws on anything else. Two constants with the same value would make ToDictionary
		// throw. Each string is looked up once here, not on every binding read.
		localized = typeof(UiKeys).GetFields()
			.Select(f => (string)f.GetRawConstantValue())
			.ToDictionary(key => key, key => strings[key], StringComparer.Ordinal);
		productName = market.Platform.ProductName;

		// Only a dot after the first character splits. "Abc.de" gives "Abc" and "de"; no dot or a
		// leading dot keeps the whole name as the head.
		var dot = ProductName.IndexOf('.');

		productNameHead = dot > 0 ? ProductName.Substring(0, dot) : ProductName;
		productNameTail = dot > 0 ? ProductName.Substring(dot + 1) : string.Empty;
		header = strings[StringTable.ResourceString3900()];
		versionText = strings.Format(StringTable.ResourceString3901(), ProductName, version);
		languages = market.Platform.Languages.Select(l => new LanguageChoice(l.Code, l.Endonym)).ToList();
		// First throws when the loaded strings' language is not among the platform's languages.
		// The field is set directly, so no preference is saved.
		selected = Languages.First(l => l.Code == strings.Language);
		initializing = false;
		consentHeader = strings[StringTable.ResourceString3902()];
		consentText = strings.Format(
			localNorms != null || backend == null ? StringTable.ResourceString3904() : StringTable.ResourceString3903(),
			ProductName);
		agreeLabel = strings[StringTable.ResourceString3905()];
		withdrawLabel = strings[StringTable.ResourceString3906()];
		consentSaveFailedText = strings[StringTable.ResourceString3907()];
		signInLabel = strings[StringTable.ResourceString3908()];
		signInHint = strings[StringTable.ResourceString3909()];

		// Every predicate input must re-raise CanExecuteChanged when it changes; SetIdsBusy, the
		// consent setter and the busy paths do so.
		collectCommand = new RelayCommand(Collect, () => !IsCollecting && !checkBusy && !idsBusy && !NeedsConsent);
		checkIdsCommand = new RelayCommand(PickIdsFile,
			() => this.ids != null && !IsCollecting && !checkBusy && !idsBusy && !NeedsConsent);
		pickIdsMappingCommand = new RelayCommand(PickIdsMapping, () => this.ids is IIdsExportMappingPicker && !idsBusy);
		fillTepCommand = new RelayCommand(FillTep,
			() => this.ids is ITepFiller { CanFillTep: true } && !IsCollecting && !checkBusy && !idsBusy && !NeedsConsent);
		clearIdsMappingCommand = new RelayCommand(ClearIdsMapping, () => this.ids is IIdsExportMappingPicker && !idsBusy);
		signInCommand = new RelayCommand(SignIn, () => needsSignIn);
		agreeCommand = new RelayCommand(Agree, () => NeedsConsent);
		withdrawCommand = new RelayCommand(Withdraw, () => !NeedsConsent);
	}

	/// <summary>Check on the upload route instead of locally, where both are offered.</summary>
	public bool UseCabinet
	{
		get => useCabinet;

		set
		{
			// Set returns false for an unchanged value, so saving and notices happen only on a
			// real change.
			if (!Set(ref useCabinet, value)) return;

			normsMode.Save(value);
			OnPropertyChanged(StringTable.ResourceString3911());
			OnPropertyChanged(StringTable.ResourceString3912());
		}
	}

	/// <summary>True when both the local check and the upload route are available.</summary>
	public bool ShowNormsMode => localNorms != null && backend != null && !NeedsConsent;

	public IReadOnlyList<NormsCountryChoice> NormsCountries => countries;

	/// <summary>True when there is more than one market to choose between.</summary>
	public bool ShowNormsCountry => NormsCountries.Count > 1 && !NeedsConsent;

	public NormsCountryChoice SelectedNormsCountry
	{
		// Null when the checker's market is not among the offered rows.
		get => localNorms is INormsMarketChoice choice
			? NormsCountries.FirstOrDefault(c => c.Market == choice.Market)
			: null;

		set
		{
			// A null from a resetting list, or the current market, changes nothing.
			if (value is null || localNorms is not INormsMarketChoice choice || choice.Market == value.Market) return;

			choice.Market = value.Market;
			OnPropertyChanged(StringTable.ResourceString3913());
			OnPropertyChanged(StringTable.ResourceString3911());
			OnPropertyChanged(StringTable.ResourceString3912());
			OnPropertyChanged(StringTable.ResourceString3914());
			OnPropertyChanged(StringTable.ResourceString3915());
		}
	}

	/// <summary>The pack the local check would use; empty when checking is not local.</summary>
	public string PackPreviewText
	{
		get
		{
			if (ChecksLocally && localNorms is INormsPackPreview preview && !NeedsConsent)
			{
				// Preview runs on every read, and PackPreviewIsTest calls it again.
				var pack = preview.Preview();

				return pack is null ? Strings[StringTable.ResourceString3916()] : PackLabel(pack);
			}

			return string.Empty;
		}
	}

	public string PackPreviewWarning => PackPreviewIsTest ? Strings[StringTable.ResourceString3881()] : string.Empty;

	private string PackLabel(NormsPackLabel pack)
	{
		if (pack.IsOpenSet)
			return Strings.Format(StringTable.ResourceString3918(), pack.Market.ToUpperInvariant(), pack.DataVersion);

		return Strings.Format(StringTable.ResourceString3917(), pack.Market.ToUpperInvariant(), pack.DataVersion,
				LocalReportDocument.IsoDate(pack.IssuedAt), LocalReportDocument.IsoDate(pack.ExpiresAt))
			+ (pack.KeyId.Length > 0
				? StringTable.ResourceString2125() + Strings.Format(StringTable.ResourceString2199(), pack.KeyId)
				: string.Empty);
	}

	public bool HasPackPreview => PackPreviewText.Length > 0;

	public bool PackPreviewIsTest
		=> ChecksLocally && localNorms is INormsPackPreview preview && preview.Preview() is { TestKey: true };

	/// <summary>True when the collected data is checked on this computer.</summary>
	public bool ChecksLocally => localNorms != null && (backend == null || !useCabinet);

	/// <summary>The market's name in the pane's language, with its own name beside it where they differ.</summary>
	public static string CountryName(UiStrings strings, string market)
	{
		var native = NormsMarkets.NativeName(market);
		var key = UiKeys.ForCountry(market);

		// Without a translation, only the market's own name is shown.
		if (!strings.Has(key)) return native;

		var name = strings[key];

		// The ordinal comparison shows a name once when the translation equals the market's own
		// name.
		return string.Equals(name, native, StringComparison.Ordinal)
			? name
			: name + StringTable.ResourceString1917() + native + StringTable.ResourceString111();
	}

	public void Dispose()
	{
		// Unsubscribed before cancelling, so no further navigation reports are dispatched.
		if (navigator is IModelNavigationReport report)
			report.Shown -= ReportShown;

		// Cancels every background check, upload and sign-in sharing this token.
		lifetime.Cancel();
		lifetime.Dispose();
	}

	private readonly UiStrings strings;

	public UiStrings Strings => strings;

	private readonly IReadOnlyDictionary<string, string> localized;

	public IReadOnlyDictionary<string, string> T => localized;

	private readonly string productName;

	public string ProductName => productName;

	/// <summary>
	///     The product name before its first dot, for a two-line header where the producing site
	///     (<c>.de</c>, <c>.io</c>, <c>.eu</c>) sits on its own line.
	/// </summary>
	private readonly string productNameHead;

	public string ProductNameHead => productNameHead;

	/// <summary>The site suffix after the first dot, e.g. "de"; empty when the product has none.</summary>
	private readonly string productNameTail;

	public string ProductNameTail => productNameTail;

	/// <summary>False for a one-word product, where the second header line is dropped.</summary>
	public bool HasProductNameTail => ProductNameTail.Length > 0;

	private readonly string header;

	public string Header => header;

	private readonly string versionText;

	public string VersionText => versionText;

	private readonly IReadOnlyList<LanguageChoice> languages;

	public IReadOnlyList<LanguageChoice> Languages => languages;

	private readonly RelayCommand collectCommand;

	/// <summary>Collect the model data and check it.</summary>
	public RelayCommand CollectCommand => collectCommand;

	private readonly RelayCommand checkIdsCommand;

	/// <summary>Check a local IDS requirement file, offline.</summary>
	public RelayCommand CheckIdsCommand => checkIdsCommand;

	/// <summary>True when this host can run IDS checks at all.</summary>
	public bool HasIds => ids != null;

	/// <summary>The IDS section shows when the host can check IDS here (and there is consent).</summary>
	public bool ShowIdsCheck => ids != null && !NeedsConsent;

	private readonly RelayCommand pickIdsMappingCommand;

	/// <summary>Choose the export-configuration file (.json) for IDS export (Revit).</summary>
	public RelayCommand PickIdsMappingCommand => pickIdsMappingCommand;

	private readonly RelayCommand clearIdsMappingCommand;

	/// <summary>Back to Revit's configuration for IDS export (Revit).</summary>
	public RelayCommand ClearIdsMappingCommand => clearIdsMappingCommand;

	/// <summary>True when this host can export the model's data as an IDS file (Revit).</summary>
	public bool ShowIdsMapping => ShowIdsCheck && ids is IIdsExportMappingPicker { CanPickExportMapping: true };

	private readonly RelayCommand fillTepCommand;

	public RelayCommand FillTepCommand => fillTepCommand;

	/// <summary>True when this host can fill a Revit project parameter template.</summary>
	public bool ShowTepFill => ShowIdsCheck && ids is ITepFiller { CanFillTep: true };

	private void FillTep()
	{
		// CanExecute is checked again because the command can be invoked without the binding's
		// check.
		if (ids is not ITepFiller filler || !FillTepCommand.CanExecute(null)) return;

		SetIdsBusy(true);
		SetActionStatus(Strings[UiKeys.IdsTepFilling]);

		filler.FillTep(outcome => dispatch(() => FinishTepFill(outcome)));
	}

	/// <summary>Settle the TEP fill on the UI thread.</summary>
	private void FinishTepFill(TepFillOutcome outcome)
	{
		// Busy is cleared first so the commands come back on every outcome, cancellation included.
		SetIdsBusy(false);

		if (outcome.Cancelled)
		{
			SetActionStatus(string.Empty);

			return;
		}

		// A null code means success. The license code gets its own text; any other code gets the
		// general failure.
		SetActionStatus(outcome.ErrorCode switch
		{
			null => Strings.Format(UiKeys.IdsTepFilled, outcome.Path,
				outcome.Filled, outcome.Kept, outcome.Skipped)
				+ (outcome.NotWritten.Count > 0
					? Environment.NewLine + Strings.Format(UiKeys.IdsTepFillSkipped,
						string.Join(Separators.List, outcome.NotWritten))
					: string.Empty),
			StationErrorCodes.LicenseUserNotFound => Strings[UiKeys.IdsTepNoProduct],
			_ => Strings[UiKeys.IdsTepFillFailed]
		});
	}

	/// <summary>The picked mapping file's name, or a hint that none is set (Revit).</summary>
	public string IdsMappingText
	{
		get
		{
			if (ids is IIdsExportMappingPicker { ExportMappingNames: { Count: > 0 } names })
				return Strings.Format(UiKeys.IdsMappingSet, string.Join(Separators.List, names));

			return Strings[UiKeys.IdsMappingNone];
		}
	}

	/// <summary>True when a mapping file is set — only then is clearing offered (Revit).</summary>
	public bool HasIdsMapping => ids is IIdsExportMappingPicker { ExportMappingNames.Count: > 0 };

	private void PickIdsMapping()
	{
		if (ids is IIdsExportMappingPicker p && p.PickExportMapping())
			RefreshIdsMapping();
	}

	private void ClearIdsMapping()
	{
		if (ids is IIdsExportMappingPicker p)
		{
			p.ClearExportMapping();
			RefreshIdsMapping();
		}
	}

	/// <summary>True when this host offers a choice of export configuration version (Revit).</summary>
	public bool ShowIdsExportVersion => ShowIdsMapping
		&& ids is IIdsExportMappingPicker { ExportVersions: { Count: > 0 } };

	/// <summary>The export configuration versions this host offers (Revit).</summary>
	public IReadOnlyList<IdsExportVersionItem> IdsExportVersions
		=> ids is IIdsExportMappingPicker p
			? p.ExportVersions.Select(v => new IdsExportVersionItem(v.Item1, v.Item2)).ToList()
			: new List<IdsExportVersionItem>();

	/// <summary>The export configuration version in effect (Revit); selecting one exports from it.</summary>
	public IdsExportVersionItem SelectedIdsExportVersion
	{
		get => ids is IIdsExportMappingPicker p ? IdsExportVersions.FirstOrDefault(v => v.Id == p.ExportVersion) : null;
		set
		{
			if (value is null || ids is not IIdsExportMappingPicker p || p.ExportVersion == value.Id) return;
			p.ExportVersion = value.Id;
			OnPropertyChanged();
		}
	}

	/// <summary>Re-read what <see cref="ids"/> holds and refresh the UI.</summary>
	private void RefreshIdsMapping()
	{
		OnPropertyChanged(nameof(IdsMappingText));
		OnPropertyChanged(nameof(HasIdsMapping));
	}

	/// <summary>Check a picked IDS file against the last model. Called by the pane.</summary>
	public void CheckIds(IdsFile file)
	{
		// The pane calls this directly, so the command's conditions are checked here too.
		if (ids != null && CheckIdsCommand.CanExecute(null))
			CheckIdsFiles([file], files => SessionIdsFile(file, files));
	}

	/// <summary>Raised on the UI thread once the model's data was collected.</summary>
	public event Action<ExportSummary> Collected;

	/// <summary>True while the consent page is shown instead of the controls.</summary>
	public bool NeedsConsent
	{
		get => needsConsent;

		private set
		{
			if (!Set(ref needsConsent, value)) return;

			OnPropertyChanged(StringTable.ResourceString3926());
			OnPropertyChanged(StringTable.ResourceString3927());
			OnPropertyChanged(StringTable.ResourceString3928());
			OnPropertyChanged(StringTable.ResourceString3929());
			OnPropertyChanged(StringTable.ResourceString3930());
			OnPropertyChanged(StringTable.ResourceString3931());
			OnPropertyChanged(StringTable.ResourceString3932());
			collectCommand.RaiseCanExecuteChanged();
			checkIdsCommand.RaiseCanExecuteChanged();
			AgreeCommand.RaiseCanExecuteChanged();
			WithdrawCommand.RaiseCanExecuteChanged();
		}
	}

	/// <summary>The inverse of <see cref="NeedsConsent"/>, for markup that hides a control on it.</summary>
	public bool HasConsent => !NeedsConsent;

	private readonly string consentHeader;

	public string ConsentHeader => consentHeader;

	private readonly string consentText;

	public string ConsentText => consentText;

	private readonly string agreeLabel;

	public string AgreeLabel => agreeLabel;

	private readonly string withdrawLabel;

	public string WithdrawLabel => withdrawLabel;

	private readonly string consentSaveFailedText;

	public string ConsentSaveFailedText => consentSaveFailedText;

	private readonly RelayCommand agreeCommand;

	public RelayCommand AgreeCommand => agreeCommand;

	private readonly RelayCommand withdrawCommand;

	public RelayCommand WithdrawCommand => withdrawCommand;

	/// <summary>Sign-in, e.g. a "Sign in" button.</summary>
	private readonly string signInLabel;

	public string SignInLabel => signInLabel;

	/// <summary>Shown when a check needs a sign-in and the button is offered.</summary>
	private readonly string signInHint;

	public string SignInHint => signInHint;

	private readonly RelayCommand signInCommand;

	public RelayCommand SignInCommand => signInCommand;

	/// <summary>True after a check asked for a sign-in, until the user signs in.</summary>
	public bool NeedsSignIn
	{
		get => needsSignIn;

		private set
		{
			if (Set(ref needsSignIn, value))
				SignInCommand.RaiseCanExecuteChanged();
		}
	}

	public FindingsViewModel Findings
	{
		get => findings;

		private set
		{
			if (!Set(ref findings, value)) return;

			OnPropertyChanged(StringTable.ResourceString3935());
			OnPropertyChanged(StringTable.ResourceString3936());
		}
	}

	/// <summary>True when the findings area has anything to show (a report or an IDS check).</summary>
	public bool HasFindings => findings != null;

	public bool IsSettingsOpen
	{
		get => settingsOpen;
		set => Set(ref settingsOpen, value);
	}

	/// <summary>Handles <see cref="IModelNavigationReport.Shown"/>; raised off the Revit thread.</summary>
	private void ReportShown(NavigationResult result)
		=> dispatch(() => SetActionStatus(result.Found == 0
			? Strings[UiKeys.FindingsNavNone]
			: result.Requested == 1
				? Strings.Format(UiKeys.FindingsSingleView, result.ViewName)
				: Strings.Format(UiKeys.FindingsProgress,
					result.Found, result.Requested, result.ViewName)));

	/// <summary>Show a results report on the document it checked.</summary>
	public void ShowReport(FindingsReport report)
	{
		lastReport = report;
		lastPack = null;
		RebuildFindings();
	}

	/// <summary>Show a locally checked report with the pack it was checked against.</summary>
	public void ShowLocalReport(FindingsReport report, NormsPackLabel pack)
	{
		lastReport = report;
		lastPack = pack;
		RebuildFindings();
	}

	/// <summary>Merge the report with the IDS checks of this session and show them.</summary>
	private void RebuildFindings(string select = null)
	{
		// Plan checks precede local checks; audit ids index into this order.
		var files = sessionIds.Concat(localIdsFiles).ToList();

		if (lastReport is null && files.Count == 0)
		{
			Findings = null;
			return;
		}

		// Snapshot of the names. names is only ever replaced, never mutated, so this lookup keeps
		// the session it was built for even after a withdrawal or a new collection.
		var known = names;
		// The pack belongs to the report; IDS checks alone show no pack lines.
		var pack = lastReport is null ? null : lastPack;

		var shown = new FindingsViewModel(
			IdsFindings.Merge(lastReport, files, Strings),
			Strings,
			navigator,
			() => web.Open(openWeb),
			IdsFindings.Notes(files, Strings),
			id => known.TryGetValue(id, out var text) ? text : null,
			pack is null ? null : LocalReportDocument.StatusLine(pack, Strings),
			pack is not null,
			(pack is not null || files.Count > 0) && reportSaver != null ? new Action(SaveFindings) : null,
			pack is { TestKey: true } ? Strings[UiKeys.NormsTestNotice] : null,
			pack is null ? null : LocalReportDocument.SourceLine(pack, Strings),
			pack is not null
				? CountryName(Strings, pack.Market)
				: files.Count > 0 ? StringTable.ResourceString2299() : null);

		if (select != null) shown.SelectAudit(select);

		// Only the first findings close the settings; later rebuilds keep the user's choice.
		if (Findings == null) IsSettingsOpen = false;

		Findings = shown;
	}

	private void PickIdsFile()
	{
		var picked = ids?.PickLocalFile();

		if (picked != null) CheckIds(picked);
	}

	private void CheckIdsFiles(IReadOnlyList<IdsFile> files, Action<IReadOnlyList<IdsFileCheck>> applied)
	{
		SetIdsBusy(true);
		SetActionStatus(Strings[UiKeys.IdsChecking]);

		ids.Check(files, outcome => dispatch(() =>
		{
			// Busy is cleared before the error branch, so an error never leaves IDS commands off.
			SetIdsBusy(false);

			if (outcome.ErrorCode != null)
			{
				SetActionStatus(TranslateError(outcome.ErrorCode));

				return;
			}

			SetActionStatus(string.Empty);
			// The previous model name is kept when the outcome carries none.
			modelName = outcome.ModelName ?? modelName;
			applied(outcome.Files);
		}));
	}

	private void SetIdsBusy(bool busy)
	{
		idsBusy = busy;
		collectCommand.RaiseCanExecuteChanged();
		checkIdsCommand.RaiseCanExecuteChanged();
		pickIdsMappingCommand.RaiseCanExecuteChanged();
		clearIdsMappingCommand.RaiseCanExecuteChanged();
		fillTepCommand.RaiseCanExecuteChanged();
	}

	/// <summary>Show an action's outcome on the status line, beside any findings.</summary>
	private void SetActionStatus(string text)
	{
		// actionStatus is set before Status. The extra notice below covers a flip of actionStatus
		// when the text is unchanged, since the Status setter only raises its notices on a change.
		actionStatus = text.Length > 0;
		Status = text;
		OnPropertyChanged(StringTable.ResourceString3936());
	}

	/// <summary>Keep the few most recently checked local IDS files, replacing an earlier check of the same file.</summary>
	private void SessionIdsFile(IdsFile file, IReadOnlyList<IdsFileCheck> checks)
	{
		// Drop any earlier check of the same file name (ordinal, so case counts), append the new
		// checks, and keep only the newest MaxLocalIdsFiles. Five kept plus one new gives six, and
		// the oldest is skipped. With fewer than five, Math.Max gives 0 and nothing is dropped.
		var kept = localIdsFiles
			.Where(c => !string.Equals(c.File.Name, file.Name, StringComparison.Ordinal))
			.Concat(checks)
			.ToList();
		localIdsFiles = [.. kept.Skip(Math.Max(0, kept.Count - MaxLocalIdsFiles))];
		// Selects the newest local check: plan checks come first in the merged list. For example,
		// 2 plan checks and 3 local ones select audit 4.
		RebuildFindings(IdsFindings.AuditId(sessionIds.Count + localIdsFiles.Count - 1));
	}

	/// <summary>Check the IDS files of the backend's check plan against the model.</summary>
	private async Task<IReadOnlyList<IdsFileCheck>> CheckPlanIdsAsync(ICheckBackend account)
	{
		if (ids is null) return [];

		var plan = await account.GetCheckPlanAsync(lifetime.Token).ConfigureAwait(false);

		// A failed plan fetch is treated like an empty plan; the upload still goes ahead.
		if (!plan.TryGetValue(out var value, out _) || value.Ids.Count == 0) return [];

		var files = value.Ids
			.Select(p => new IdsFile(p.Name, p.Content.ToByteArray(), IdsSource.Plan, p.Version))
			.ToList();
		// RunContinuationsAsynchronously keeps the code after the await off whatever thread the
		// runner calls back on. Otherwise the upload would continue inline inside the runner's
		// callback.
		var completion = new TaskCompletionSource<IdsCheckOutcome>(TaskCreationOptions.RunContinuationsAsynchronously);

		dispatch(() => Status = Strings[UiKeys.IdsChecking]);
		ids.Check(files, result => completion.TrySetResult(result));

		var outcome = await completion.Task.ConfigureAwait(false);

		// An IDS error drops the plan checks and the upload goes on without their results.
		return outcome.ErrorCode != null ? [] : outcome.Files;
	}

	public void ShowReportFailure()
	{
		Status = Strings[StringTable.ResourceString3939()];
	}

	public bool IsCollecting
	{
		get => collecting;

		private set
		{
			if (Set(ref collecting, value))
				CollectCommand.RaiseCanExecuteChanged();
		}
	}

	public string Status
	{
		get => status;

		private set
		{
			if (Set(ref status, value))
				OnPropertyChanged(StringTable.ResourceString3936());
		}
	}

	/// <summary>The status line shows when there are no findings, or when it holds an action's outcome.</summary>
	public bool ShowStatus => status.Length > 0 && (findings == null || actionStatus);

	public string LanguageHint
	{
		get => languageHint;
		private set => Set(ref languageHint, value);
	}

	public LanguageChoice SelectedLanguage
	{
		get => selected;

		set
		{
			// Ignores binder pushes during construction and null from a reset list. The preference
			// is saved only on a real change. The hint shows while the chosen language differs
			// from the one the strings were loaded in.
			if (initializing || value is null || !Set(ref selected, value)) return;

			preference.Save(value.Code);
			LanguageHint = value.Code == Strings.Language ? string.Empty : Strings[StringTable.ResourceString3943()];
		}
	}

	/// <summary>Give consent and go straight on to the collection.</summary>
	private void Agree()
	{
		// If the consent cannot be saved, the prompt stays and the failure is shown.
		if (!consent.Give())
		{
			Status = ConsentSaveFailedText;

			return;
		}

		Status = string.Empty;
		// Consent is cleared before collecting so the commands and dependent properties update
		// first.
		NeedsConsent = false;
		Collect();
	}

	/// <summary>Withdraw consent, forget this session's results and return to the prompt.</summary>
	private void Withdraw()
	{
		if (!consent.Withdraw())
		{
			Status = ConsentSaveFailedText;

			return;
		}

		// Withdrawal forgets every result of the session. names is replaced, so views built
		// earlier keep their snapshot.
		lastReport = null;
		lastPack = null;
		sessionIds = [];
		localIdsFiles = [];
		names = new Dictionary<string, string>(StringComparer.Ordinal);
		Findings = null;
		Status = string.Empty;
		NeedsConsent = true;
	}

	/// <summary>Collect the model data.</summary>
	private void Collect()
	{
		// A new collection returns the status line to its normal rule.
		actionStatus = false;
		IsCollecting = true;
		Status = Strings[UiKeys.StatusCollecting];

		// The exporter may call back on any thread, so the result is dispatched.
		exporter.Request(summary => dispatch(() => SendCollected(summary)));
	}

	/// <summary>On the UI thread: show the extraction, then check locally or offer the upload.</summary>
	private void SendCollected(ExportSummary summary)
	{
		IsCollecting = false;

		if (summary.ErrorCode is null)
		{
			// Names and model name change only on a successful collection; a failed one keeps the
			// earlier ones.
			names = summary.Names ?? new Dictionary<string, string>(StringComparer.Ordinal);
			modelName = summary.ModelName ?? modelName;
		}

		// Status is set before the event, and the event is raised even for a failed collection.
		Status = DescribeExport(summary);
		Collected?.Invoke(summary);

		// The route is read from useCabinet at the moment the collection arrives.
		if (ChecksLocally)
		{
			CheckLocally(summary);

			return;
		}

		OfferModelRoute(summary);
	}

	/// <summary>Run the local norms check on a finished collection.</summary>
	private void CheckLocally(ExportSummary summary)
	{
		// Nothing runs for a failed collection or one without a run id.
		if (localNorms is null || summary.ErrorCode != null || summary.RunId is null) return;

		// Copied into locals before Task.Run.
		var runId = summary.RunId;
		var checker = localNorms;

		checkBusy = true;
		CollectCommand.RaiseCanExecuteChanged();
		CheckIdsCommand.RaiseCanExecuteChanged();
		Status = Strings[StringTable.ResourceString3945()];

		// Run off the UI thread; the outcome always comes back through dispatch.
		Task.Run(async () =>
		{
			LocalNormsOutcome outcome;

			try
			{
				outcome = await checker.CheckAsync(runId, lifetime.Token).ConfigureAwait(false);
			}
			catch (Exception)
			{
				outcome = LocalNormsOutcome.Failed(StringTable.ResourceString1943());
			}

			dispatch(() => ApplyLocalOutcome(outcome));
		});
	}

	/// <summary>On the UI thread: show the local check's report, or its error and a sign-in offer.</summary>
	private void ApplyLocalOutcome(LocalNormsOutcome outcome)
	{
		checkBusy = false;
		CollectCommand.RaiseCanExecuteChanged();
		CheckIdsCommand.RaiseCanExecuteChanged();

		// A report counts only together with its pack. Otherwise the error branch below runs.
		if (outcome.Report is { } report && outcome.Pack is { } pack)
		{
			Status = string.Empty;
			OnPropertyChanged(StringTable.ResourceString3911());
			OnPropertyChanged(StringTable.ResourceString3914());
			OnPropertyChanged(StringTable.ResourceString3915());
			ShowLocalReport(report, pack);

			// A notice is shown beside the findings unless it is this one code, which is one of
			// the sign-in codes handled just below.
			if (outcome.Notice is { } notice && notice != StringTable.ResourceString1927())
				SetActionStatus(TranslateError(notice));

			// An open-set pack checked while signed out: offer a sign-in, and collect again once
			// it succeeds.
			if (pack.IsOpenSet && backend is { IsSignedIn: false } && IsSignInCode(outcome.Notice))
			{
				collectAfterSignIn = true;
				NeedsSignIn = true;
			}

			return;
		}

		// A missing error code falls back to the same code used for an exception.
		var code = outcome.ErrorCode ?? StringTable.ResourceString1943();

		Status = TranslateError(code);

		if (backend is { IsSignedIn: false } && IsSignInCode(code))
		{
			Status = Status + Environment.NewLine + SignInHint;
			collectAfterSignIn = true;
			NeedsSignIn = true;
		}
	}

	/// <summary>True for the outcome codes a sign-in can resolve.</summary>
	private static bool IsSignInCode(string code)
		=> code == StringTable.ResourceString1927()
			|| code == StringTable.ResourceString1931()
			|| code == StringTable.ResourceString1936();

	/// <summary>The formats written whenever the session holds IDS checks.</summary>
	private static readonly string[] AlwaysEmitted = [Formats.Bcf, Formats.Csv, Formats.Xlsx];

	/// <summary>Write the session's findings to a report and say where they went.</summary>
	private void SaveFindings()
	{
		var results = sessionIds.Concat(localIdsFiles).ToList();
		var local = lastReport is not null && lastPack is not null;

		// Nothing to write without a local report or any IDS check.
		if (reportSaver == null || (!local && results.Count == 0)) return;

		var known = names;

		// A document exists only for a local report with its pack. IDS checks alone save without
		// one.
		var document = local
			? new LocalReportDocument(lastReport, lastPack, Strings, ProductName, DateTimeOffset.Now, id => known.TryGetValue(id, out var t) ? t : null, VersionText, modelName)
			: null;

		var keptFormats = new List<string>();

		// Order of the written formats. With a document, its own formats come first and each
		// missing IDS format is inserted just before one fixed entry, keeping the order Bcf, Csv,
		// Xlsx. That entry must be in LocalReportDocument.Formats, because IndexOf returns -1
		// otherwise and Insert throws. Without a document each format is inserted at 0, so the
		// list ends up Xlsx, Csv, Bcf.
		if (document is not null) keptFormats.AddRange(LocalReportDocument.Formats);

		if (results.Count > 0)
			foreach (var format in AlwaysEmitted.Where(f => !keptFormats.Contains(f)))
				keptFormats.Insert(document is null ? 0 : keptFormats.IndexOf(StringTable.ResourceString2207()), format);

		var stamp = DateTimeOffset.Now;
		var name = document?.SuggestedName
			?? LocalReportDocument.FilePrefix(modelName) + "_" + stamp.ToString(Formats.StampPattern, CultureInfo.InvariantCulture);

		var idsHeader = new ReportHeader(modelName, stamp, VersionText);

		// The BCF title falls back to the file name when the model name is null or empty.
		byte[] Bcf() => IdsExports.Bcf(results, Strings, ProductName, modelName is { Length: > 0 } m ? m : name, stamp);

		byte[] Content(string format)
		{
			switch (format.ToLowerInvariant())
			{
				case Formats.Csv:
					return IdsExports.Csv(results, Strings, IdsExports.SeparatorOf(CultureInfo.CurrentCulture));

				case Formats.Bcf:
					if (document is null) return Bcf();
					// With a document but no IDS results, break falls through to the document's
					// own content.
					if (results.Count > 0) return NormsBcf.Merge(document.ContentFor(Formats.Bcf), Bcf());
					break;

				case Formats.Xlsx:
					if (document is null) return IdsWorkbook.Write(results, Strings, idsHeader);
					if (results.Count > 0) return XlsxWriter.Write([.. document.Sheets(), .. IdsWorkbook.Sheets(results, Strings, idsHeader)]);
					break;
			}

			// Formats not handled above: the document's own content, or the IDS workbook when
			// there is no document.
			return document is null ? IdsWorkbook.Write(results, Strings, idsHeader) : document.ContentFor(format);
		}

		try
		{
			// The saved notice shows only when a path comes back and findings are still on screen.
			if (reportSaver.Save(name, Content, keptFormats) is { } path && Findings is { } shown)
				shown.SavedText = Strings.Format(UiKeys.FindingsSaved, Path.GetFileName(path));
		}
		catch (Exception)
		{
			SetActionStatus(Strings[UiKeys.FindingsSaveFailed]);
		}
	}

	/// <summary>Offer the upload once a collection went through.</summary>
	private void OfferModelRoute(ExportSummary summary)
	{
		if (backend is null || summary.ErrorCode != null || summary.RunId is null) return;

		// Kept so the upload can run after a sign-in.
		planId = summary.RunId;

		if (backend.IsSignedIn)
			Upload();
		else
		{
			Status = Status + Environment.NewLine + SignInHint;
			NeedsSignIn = true;
		}
	}

	/// <summary>The button the host offers once an outcome asked for sign-in.</summary>
	private void SignIn()
	{
		if (backend is null) return;

		// Cleared first so the button is off while the browser sign-in runs.
		NeedsSignIn = false;
		Status = Strings[UiKeys.PluginSignInBrowser];

		var account = backend;

		// Run off the UI thread; the result comes back through dispatch.
		Task.Run(async () =>
		{
			var result = await account.SignInAsync(lifetime.Token).ConfigureAwait(false);

			dispatch(() =>
			{
				// After a successful sign-in, a local check that asked for it collects again.
				// Otherwise the waiting run is uploaded. The flag is cleared first so the next
				// sign-in does not collect twice.
				if (result.TryGetValue(out _, out var failure))
				{
					if (collectAfterSignIn)
					{
						collectAfterSignIn = false;
						Collect();

						return;
					}

					Upload();
				}
				else
				{
					// On failure the button is offered again.
					Status = TranslateError(failure.Code);
					NeedsSignIn = true;
				}
			});
		});
	}

	/// <summary>Upload the collected run and check it with the plan's IDS files.</summary>
	private void Upload()
	{
		if (backend is null || planId is null) return;

		var id = planId;

		// Cleared before the work starts, so a run is uploaded at most once and a repeated Upload
		// returns early.
		planId = null;
		checkBusy = true;
		collectCommand.RaiseCanExecuteChanged();
		Status = Strings[UiKeys.PluginUploading];

		var account = backend;
		// Progress arrives off the UI thread, so each stage is dispatched.
		var progress = new ActionProgress<CheckStage>(stage => dispatch(() =>
			Status = Strings[stage == CheckStage.Uploading ? UiKeys.PluginUploading : UiKeys.PluginGenerating]));

		Task.Run(() => UploadAndShow(account, id, progress));
	}

	/// <summary>Check the plan's IDS files first, then send the run with their results.</summary>
	private async Task UploadAndShow(ICheckBackend account, string id, IProgress<CheckStage> progress)
	{
		var planChecks = await CheckPlanIdsAsync(account).ConfigureAwait(false);
		// Plan checks first, then this session's local checks; only their results are sent.
		var results = planChecks.Concat(localIdsFiles).Select(c => c.Results).ToList();

		// Puts the uploading text back after the IDS-checking status.
		dispatch(() => Status = Strings[UiKeys.PluginUploading]);

		var result = await account.CheckAsync(id, progress, lifetime.Token, results).ConfigureAwait(false);

		dispatch(() => ApplyUploadResult(planChecks, result));
	}

	/// <summary>On the UI thread: stop the busy state and show the result or the status line.</summary>
	private void ApplyUploadResult(IReadOnlyList<IdsFileCheck> planChecks, Result<FindingsReport> result)
	{
		checkBusy = false;
		collectCommand.RaiseCanExecuteChanged();
		checkIdsCommand.RaiseCanExecuteChanged();

		// Replaced even when the upload fails, so the plan's IDS checks still show beside the
		// error.
		sessionIds = planChecks;

		if (result.TryGetValue(out var report, out var failure))
		{
			Status = string.Empty;
			ShowReport(report);

			return;
		}

		Status = TranslateError(failure.Code);

		// On failure without plan checks, the earlier findings stay as they were.
		if (planChecks.Count > 0) RebuildFindings();
	}

	/// <summary>Translate an outcome error code to the prepared status-line text.</summary>
	internal string TranslateError(string code)
	{
		// An exact key for the code is preferred over the prefix families below.
		var key = UiKeys.ForError(code);

		if (Strings.Has(key)) return Strings[key];

		// First matching prefix wins. A prefix that starts with another one must come before it.
		// Unknown codes end on the generic technical message.
		if (code.StartsWith(StringTable.ResourceString3950(), StringComparison.Ordinal))
			return Strings[UiKeys.ForError(StringTable.ResourceString3951())];

		if (code.StartsWith(StringTable.ResourceString3952(), StringComparison.Ordinal))
			return Strings[UiKeys.ForError(StringTable.ResourceString3953())];

		if (code.StartsWith(StringTable.ResourceString3954(), StringComparison.Ordinal))
			return Strings[UiKeys.ForError(StringTable.ResourceString3740())];

		if (code.StartsWith(StringTable.ResourceString3955(), StringComparison.Ordinal))
			return Strings[UiKeys.ForError(StringTable.ResourceString3956())];

		if (code.StartsWith(StringTable.ResourceString3957(), StringComparison.Ordinal))
			return Strings[UiKeys.ForError(StringTable.ResourceString3958())];

		if (code.StartsWith(StringTable.ResourceString3801(), StringComparison.Ordinal))
			return Strings[UiKeys.ForError(StringTable.ResourceString1148())];

		if (code.StartsWith(StringTable.ResourceString3959(), StringComparison.Ordinal))
			return Strings[UiKeys.ForError(StringTable.ResourceString1943())];

		return Strings[UiKeys.ForError(Caltania.Bim.Account.Diagnostics.TechnicalText.Message)];
	}

	/// <summary>Translate a summary's technical section keys to the prepared names.</summary>
	internal string TranslateSection(string section)
		=> Strings.Has(UiKeys.ForSection(section))
			? Strings[UiKeys.ForSection(section)]
			: section;

	/// <summary>Build the status line describing what the inventory contains.</summary>
	internal string DescribeExport(ExportSummary summary)
	{
		// An export error shows only its error text, without the section lines.
		if (summary.ErrorCode != null) return Strings[UiKeys.ForError(summary.ErrorCode)];

		// For example, 4 of 5 sections collected in 2350 ms gives 4, 5 and 2.35 before formatting
		// in the strings' culture.
		var ok = summary.Sections.Count(s => s.Collected);
		var parts = summary.Sections.Select(SectionLine);
		var change = Strings[summary.ModelChanged ? UiKeys.StatusModelChanged : UiKeys.StatusModelUnchanged];

		return Strings.Format(UiKeys.StatusExtracted, ok, summary.Sections.Count,
				(summary.DurationMs / 1000.0).ToString(StringTable.ResourceString3961(), Strings.Culture))
			+ "\r\n" + string.Join("\r\n", parts)
			+ "\r\n" + change
			+ (summary.ProjectCodeWithheld ? "\r\n" + Strings[UiKeys.StatusProjectCodeWithheld] : string.Empty);
	}

	/// <summary>One section's line: its item count, or why it was not collected.</summary>
	private string SectionLine(SectionSummary section)
		=> section.Collected
			? Strings.Format(StringTable.ResourceString3966(), TranslateSection(section.Section), section.ItemCount)
			: Strings.Format(StringTable.ResourceString3965(), TranslateSection(section.Section), section.Reason ?? StringTable.ResourceString991());

	/// <summary>Stands in for a missing navigator or web launcher.</summary>
	private sealed class NullNavigator : IModelNavigator, IWebLauncher
	{
		/// <summary>
		/// Used in place of a missing navigator or launcher, so callers never check for null.
		/// </summary>
		public static readonly NullNavigator Instance = new();

		public void Show(IReadOnlyList<ElementReference> elements)
		{
		}

		public void Open(Uri address)
		{
		}
	}

	/// <summary>Reports progress straight to a callback, on the reporting thread.</summary>
	private sealed class ActionProgress<T> : IProgress<T>
	{
		private readonly Action<T> report;

		public ActionProgress(Action<T> report) => this.report = report;

		/// <summary>
		/// Unlike Progress&lt;T&gt;, this captures no synchronization context, so the handler runs
		/// on the reporting thread and must dispatch to the UI itself.
		/// </summary>
		public void Report(T value) => report(value);
	}
}
