/*
 * Turns the PyValue records of a market ruleset into model objects: a manifest with gates, audit
 * definitions, and scopes, conditions and threshold specs built on measure definitions. Each Parse
 * opens a RecordReader on the value with a location string and reads every key with its default,
 * allowed values or limits. It then calls EnsureAllRead, runs its own cross-field checks, and
 * throws MarketDataException prefixed with that location when a check fails. Nested records get
 * the parent location plus a suffix and their list index, so an error names the exact element.
 * Conditions and measures can be written back to PyValue dicts through ToPyValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caltania.Rules.Engine.Py;
using Annotations3;
using Resources;

namespace Caltania.Rules.Engine.Market;

/// <summary>
/// One gate entry of a manifest. The setters are internal, so outside code gets instances only
/// through Parse.
/// </summary>
public sealed class Gate
{
    public string Fact { get; internal set; } = StringTable.iX();
    public IReadOnlyList<string> Values { get; internal set; } = Array.Empty<string>();
    public string Reason { get; internal set; } = StringTable.iX();

    /// <summary>
    /// Fact and Reason pass null as their default. Values is read through GetStrings with a minimum
    /// argument of 0.
    /// </summary>
    internal static Gate Parse(PyValue v, string where)
    {
        RecordReader r = RecordReader.Open(v, where);
        Gate g = new()
        {
            Fact = r.GetString(StringTable.agY(), null, null, 0, int.MaxValue),
            Values = r.GetStrings(StringTable.agy(), true, 0),
            Reason = r.GetString(StringTable.Lf(), null, null, 0, int.MaxValue)
        };
        r.EnsureAllRead();
        return g;
    }
}

public sealed class Manifest
{
    public const string SchemaId = "caltania-market-ruleset/1";

    public string Market { get; internal set; } = StringTable.iX();
    public string Engine { get; internal set; } = StringTable.iX();
    public string Status { get; internal set; } = StringTable.aHa();
    public string Version { get; internal set; } = StringTable.iX();
    public string? NormsOn { get; internal set; }
    public IReadOnlyList<string> TextLanguages { get; internal set; } = Array.Empty<string>();
    public IReadOnlyList<string> PendingLanguages { get; internal set; } = Array.Empty<string>();
    public IReadOnlyList<Gate> Gates { get; internal set; } = Array.Empty<Gate>();
    public string Note { get; internal set; } = StringTable.iX();

    internal static Manifest Parse(PyValue v, string where)
    {
        RecordReader r = RecordReader.Open(v, where);
        // The manifest's first key must hold one fixed value. Anything else stops parsing with an
        // error tied to that key, before any other field is read.
        if (r.GetString(StringTable.iO(), null, null, 0, int.MaxValue) != StringTable.agZ())
        {
            throw r.CreateError(StringTable.iO(), StringTable.agz());
        }
        // Engine has no default and only two allowed values. Status defaults to the first of its
        // two allowed values, matching the property initializer. NormsOn stays null when its date
        // is absent. Each gate's location is the manifest location plus a suffix and its index, so
        // index 2 ends in "2".
        Manifest m = new()
        {
            Market = r.GetString(StringTable.jc(), null, StringTable.agx(), 0, int.MaxValue),
            Engine = r.GetEnum(StringTable.aHA(), null, new[] { StringTable.ts(), StringTable.lG() }),
            Status = r.GetEnum(StringTable.NH(), StringTable.aHa(), new[] { StringTable.aHa(), StringTable.xV() }),
            Version = r.GetString(StringTable.iz(), StringTable.iX(), null, 0, int.MaxValue),
            NormsOn = r.GetOptionalDate(StringTable.aHB()),
            TextLanguages = r.GetStrings(StringTable.aHb(), false, 0),
            PendingLanguages = r.GetStrings(StringTable.aHC(), false, 0),
            Gates = r.GetList(StringTable.aHc(), false, 0).Select((x, i) => Gate.Parse(x, where + StringTable.ResourceString4123() + i.ToString())).ToList(),
            Note = r.GetString(StringTable.aHD(), StringTable.iX(), null, 0, int.MaxValue)
        };
        // Runs after every field has been requested, so it sees the reader's full set of reads.
        r.EnsureAllRead();
        return m;
    }
}

public sealed class AuditDef
{
    public string Id { get; internal set; } = StringTable.iX();
    public string Title { get; internal set; } = StringTable.iX();
    public string Reason { get; internal set; } = StringTable.xV();

    /// <summary>
    /// Checks the same kind of fixed identifying value as Manifest.Parse before reading the entry
    /// list. Each entry gets its own reader and indexed location.
    /// </summary>
    internal static IReadOnlyList<AuditDef> ParseAll(PyValue raw, string where)
    {
        RecordReader r = RecordReader.Open(raw, where);
        if (r.GetString(StringTable.iO(), null, null, 0, int.MaxValue) != StringTable.aHd())
        {
            throw r.CreateError(StringTable.iO(), StringTable.aHE());
        }
        List<AuditDef> all = r.GetList(StringTable.xS(), true, 0).Select((x, i) =>
        {
            RecordReader rx = RecordReader.Open(x, where + StringTable.ResourceString4124() + i.ToString());
            // Id is read with a pattern argument and limits of 0 and 64. Reason accepts two values
            // and defaults to the first.
            AuditDef a = new()
            {
                Id = rx.GetString(StringTable.jB(), null, StringTable.aHy(), 0, 64),
                Title = rx.GetString(StringTable.nN(), null, null, 0, int.MaxValue),
                Reason = rx.GetEnum(StringTable.Lf(), StringTable.xV(), new[] { StringTable.xV(), StringTable.xu() })
            };
            // Each entry's own EnsureAllRead runs as that entry is parsed, before the outer
            // reader's check.
            rx.EnsureAllRead();
            return a;
        }).ToList();
        // Runs only after the whole list has been materialised by ToList.
        r.EnsureAllRead();
        return all;
    }
}

/// <summary>
/// Describes what a measurement reads, its unit, a bound kind out of four, an accept mode out of
/// three, and an optional lower plausibility limit.
/// </summary>
public sealed class MeasureDef
{
    public string? Field { get; internal set; }
    public string? Named { get; internal set; }
    public string? OffsetField { get; internal set; }
    public string Unit { get; internal set; } = StringTable.iX();
    public string Bound { get; internal set; } = StringTable.abP();
    public string Accept { get; internal set; } = StringTable.aFv();
    public double? PlausibleMin { get; internal set; }

    internal static MeasureDef Parse(PyValue v, string where)
    {
        RecordReader r = RecordReader.Open(v, where);
        MeasureDef m = new()
        {
            Field = r.GetOptionalString(StringTable.jC(), null),
            Named = r.GetOptionalString(StringTable.aHe(), null),
            OffsetField = r.GetOptionalString(StringTable.aHF(), null),
            Unit = r.GetString(StringTable.ix(), null, null, 0, int.MaxValue),
            Bound = r.GetEnum(StringTable.aHf(), StringTable.abP(), new[] { StringTable.abP(), StringTable.afc(), StringTable.KH(), StringTable.aHG() }),
            Accept = r.GetEnum(StringTable.aHg(), StringTable.aFv(), new[] { StringTable.aFv(), StringTable.afb(), StringTable.lS() }),
            PlausibleMin = r.GetOptionalDouble(StringTable.aHH())
        };
        r.EnsureAllRead();
        // Exactly one of Field and Named must be given. With both null the test is true == true
        // and it throws. With both set it is false == false and it throws. With only Field set it
        // is false == true and it passes. OffsetField is not part of this rule.
        if ((m.Field is null) == (m.Named is null))
        {
            throw new MarketDataException(where + StringTable.aHh());
        }
        return m;
    }

    /// <summary>
    /// Writes all seven keys every time. Absent optionals become None rather than being left out.
    /// </summary>
    internal PyValue ToPyValue()
    {
        PyDict d = new();
        d.Set(StringTable.jC(), Field is null ? PyValue.None : PyValue.Str(Field));
        d.Set(StringTable.aHe(), Named is null ? PyValue.None : PyValue.Str(Named));
        d.Set(StringTable.aHF(), OffsetField is null ? PyValue.None : PyValue.Str(OffsetField));
        d.Set(StringTable.ix(), PyValue.Str(this.Unit));
        d.Set(StringTable.aHf(), PyValue.Str(Bound));
        d.Set(StringTable.aHg(), PyValue.Str(Accept));
        d.Set(StringTable.aHH(), PlausibleMin is null ? PyValue.None : PyValue.Float(PlausibleMin.Value));
        return PyValue.Dict(d);
    }
}

public sealed class Condition
{
    public string? Field { get; internal set; }
    public string? Fact { get; internal set; }
    public string? Op { get; internal set; }
    public PyValue Value { get; internal set; } = PyValue.None;
    public MeasureDef? Measure { get; internal set; }
    public string? Param { get; internal set; }
    public IReadOnlyList<string> Missing { get; internal set; } = Array.Empty<string>();

    /// <summary>
    /// The full set of operator values that Parse accepts for Op.
    /// </summary>
    internal static readonly string[] Operators = { StringTable.aFW(), StringTable.aFw(), StringTable.ResourceString57(), StringTable.aFZ(), StringTable.aFX(), StringTable.aFx(), StringTable.aFY(), StringTable.aFy(), StringTable.aFt(), StringTable.aFU(), StringTable.JQ(), StringTable.Jp(), StringTable.aFV(), StringTable.aFv(), StringTable.Nw(), StringTable.aFu() };

    internal static Condition Parse(PyValue v, string where)
    {
        RecordReader r = RecordReader.Open(v, where);
        // The optional section is fetched only to learn whether a measure is present. The measure
        // itself is parsed from a second GetValue on the same key, with its own location suffix.
        RecordReader? measure = r.GetOptionalSection(StringTable.aHI());
        // Value is read with GetValue whatever else the condition holds, and Missing may be an
        // empty list.
        Condition c = new()
        {
            Field = r.GetOptionalString(StringTable.jC(), null),
            Fact = r.GetOptionalString(StringTable.agY(), null),
            Op = r.GetOptionalEnum(StringTable.aHi(), Operators),
            Value = r.GetValue(StringTable.ha()),
            Measure = measure is null ? null : MeasureDef.Parse(r.GetValue(StringTable.aHI()), where + StringTable.aHJ()),
            Param = r.GetOptionalString(StringTable.age(), null),
            Missing = r.GetStrings(StringTable.Ya(), false, 0)
        };
        r.EnsureAllRead();
        // Counts the subjects given. Exactly one of Field, Fact or Measure must be set, so a
        // condition with both Field and Fact counts 2 and is rejected.
        if ((c.Field is null ? 0 : 1) + (c.Fact is null ? 0 : 1) + (c.Measure is null ? 0 : 1) != 1)
        {
            throw new MarketDataException(where + StringTable.aHj());
        }
        // A measure condition compares against a named parameter, so it needs Param and must not
        // carry an operator.
        if (c.Measure is not null && (c.Param is null || c.Op is not null))
        {
            throw new MarketDataException(where + StringTable.aHK());
        }
        // Combined with the check above, this makes Op present exactly when Measure is absent.
        if (c.Measure is null && c.Op is null)
        {
            throw new MarketDataException(where + StringTable.aHk());
        }
        return c;
    }

    /// <summary>
    /// Each element's location is the given location, a suffix and its index, so errors point at
    /// the failing condition.
    /// </summary>
    internal static IReadOnlyList<Condition> ParseAll(IReadOnlyList<PyValue> raw, string where)
    {
        return raw.Select((x, i) => Parse(x, where + StringTable.HB() + i.ToString())).ToList();
    }

    internal PyValue ToPyValue()
    {
        PyDict d = new();
        d.Set(StringTable.jC(), Field is null ? PyValue.None : PyValue.Str(Field));
        d.Set(StringTable.agY(), Fact is null ? PyValue.None : PyValue.Str(Fact));
        d.Set(StringTable.aHi(), Op is null ? PyValue.None : PyValue.Str(Op));
        d.Set(StringTable.ha(), Value);
        d.Set(StringTable.aHI(), Measure is null ? PyValue.None : Measure.ToPyValue());
        d.Set(StringTable.age(), Param is null ? PyValue.None : PyValue.Str(Param));
        // Missing is always written, as a possibly empty list of strings.
        d.Set(StringTable.Ya(), PyValue.List(Missing.Select(PyValue.Str).ToList()));
        return PyValue.Dict(d);
    }
}

public sealed class Scope
{
    public string Section { get; internal set; } = StringTable.iX();
    public IReadOnlyList<string> Items { get; internal set; } = Array.Empty<string>();
    public IReadOnlyList<Condition> Where { get; internal set; } = Array.Empty<Condition>();

    /// <summary>
    /// Items is read with a minimum argument of 1. Where is a list of conditions under its own
    /// location suffix.
    /// </summary>
    internal static Scope Parse(PyValue v, string where)
    {
        RecordReader r = RecordReader.Open(v, where);
        Scope s = new()
        {
            Section = r.GetString(StringTable.Lr(), null, null, 0, int.MaxValue),
            Items = r.GetStrings(StringTable.LS(), true, 1),
            Where = Condition.ParseAll(r.GetList(StringTable.aHL(), false, 0), where + StringTable.aHl())
        };
        r.EnsureAllRead();
        return s;
    }
}

/// <summary>
/// Links a measure to a parameter, with optional conditions that make the result certain and
/// policies for unknown or split results.
/// </summary>
public sealed class ThresholdSpec
{
    public MeasureDef Measure { get; internal set; } = new();
    public string Param { get; internal set; } = StringTable.iX();
    public IReadOnlyList<Condition>? CertainIf { get; internal set; }
    /// <summary>
    /// Falls back to this single value when the key is absent, the same value Parse uses.
    /// </summary>
    public IReadOnlyList<string> ReportUncertain { get; internal set; } = new[] { StringTable.Nn() };
    public string OnUnknown { get; internal set; } = StringTable.afq();
    public string OnSplit { get; internal set; } = StringTable.afq();
    public bool PassIsOk { get; internal set; } = true;
    public bool ReportNoMeasure { get; internal set; }

    internal static ThresholdSpec Parse(PyValue v, string where)
    {
        RecordReader r = RecordReader.Open(v, where);
        // The optional list is read up front so that an absent key leaves CertainIf null, which is
        // kept distinct from an empty list.
        IReadOnlyList<PyValue>? certain = r.GetOptionalList(StringTable.aHM());
        // ReportUncertain uses HasKey, so only a missing key gives the one-element default. An
        // explicit empty list stays empty and passes the check below. OnSplit allows only two of
        // the three values OnUnknown allows.
        ThresholdSpec t = new()
        {
            Measure = MeasureDef.Parse(r.GetValue(StringTable.aHI()), where + StringTable.aHJ()),
            Param = r.GetString(StringTable.age(), null, null, 0, int.MaxValue),
            CertainIf = certain is null ? null : Condition.ParseAll(certain, where + StringTable.aHm()),
            ReportUncertain = r.HasKey(StringTable.aHN()) ? r.GetStrings(StringTable.aHN(), false, 0) : new[] { StringTable.Nn() },
            OnUnknown = r.GetEnum(StringTable.aHn(), StringTable.afq(), new[] { StringTable.afq(), StringTable.Vj(), StringTable.afF() }),
            OnSplit = r.GetEnum(StringTable.aHO(), StringTable.afq(), new[] { StringTable.afq(), StringTable.Vj() }),
            PassIsOk = r.GetBool(StringTable.aHo(), true),
            ReportNoMeasure = r.GetBool(StringTable.aHP(), false)
        };
        r.EnsureAllRead();
        // Every entry must be one of three fixed values. The check runs after EnsureAllRead, so
        // unread keys are handled first.
        foreach (string x in t.ReportUncertain)
        {
            if (x != StringTable.Nn() && x != StringTable.afd() && x != StringTable.ResourceString24())
            {
                throw new MarketDataException(where + StringTable.aHp());
            }
        }
        return t;
    }
}
