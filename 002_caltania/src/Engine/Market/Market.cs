namespace Caltania.Rules.Engine.Market;

/// <summary>The names a rule document uses, as <c>rules/rules.json</c> writes them.</summary>
public static class Market
{
    /// <summary>The statuses a rule may have.</summary>
    public static readonly string[] Statuses = { "active", "provisional" };

    public static class Keys
    {
        public const string Threshold = "threshold";
        public const string Presence = "presence";
        public const string Unique = "unique";
        public const string Warnings = "warnings";
        public const string Count = "count";
        public const string NotCollected = "not_collected";
        public const string notCollectedSec = NotCollected;
        public const string Id = "id";
        public const string IdPattern = "^[a-z0-9][a-z0-9_.-]*$";
        public const string Version = "version";
        public const string Since = "since";
        public const string Status = "status";
        public const string Kind = "kind";
        public const string Audit = "audit";
        public const string Title = "title";
        public const string Norm = "norm";
        public const string Refs = "refs";
        public const string Scope = "scope";
        public const string TextsSection = "texts";
        public const string MissingSection = "missing";
        public const string Label = "label";
        public const string BareField = "label_bare";
        public const string Ceiling = "ceiling";
        public const string Desc = "description";
        public const string RuleNotCollectedReason = "reason";
        public const string PassOutcome = "violated";
        public const string OutcomeFail = "review";
        public const string OutcomeWarn = "nodata";
        public const string AtOrAboveMode = "any";
        public const string StrictMode = "all";
        public const string None = "None";
        public const string ConsiderSection = "consider";
        public const string DefectSection = "defect";
        public const string Ps_defect = "defect_mode";
        public const string OutcomeKey = "outcome";
        public const string SumLower = "sum_field";
        public const string KeySection = "key";
        public const string ValueField = "value_field";
        public const string Tolerancefieldname = "tolerance_param";
        public const string BlocUnitPath = "key_unit";
        public const string SeverityOutcomesField = "severity_outcomes";
        public const string DefaultOutcome = "default_outcome";
        public const string TextLimit = "text_limit";
        public const string CountField = "count_field";
        public const string TruncatedOutcome = "truncated_outcome";
        public const string WhenKey = "when_conditions";
        public const string RuleTextAbsentPrefix = "the rule has no text for ";
        public const string RuleDoc1 = "[";
        public const string RuleScope = ".scope";
        public const string RuleBloc = ".threshold";
        public const string RuleBlockPresence = ".presence";
        public const string RuleBloc2 = ".unique";
        public const string RuleBlockAvertissements = ".warnings";
        public const string RuleBloc3 = ".count";
        public const string RuleBloc4 = " needs its own section and no other";
        public const string RuleBloc6 = ": only a not_collected rule has no scope";
        public const string RuleBloc9 = ": a rule of kind ";
        public const string ConsiderField = ".consider";
        public const string DefBloc = ".defect";
        public const string UnknownKey = ".unknown";
    }
}

/// <summary>Which engine evaluates a market: none (no market.json), the built-in one, or the rule data.</summary>
public enum MarketEngine
{
    None,
    Builtin,
    Data,
}
