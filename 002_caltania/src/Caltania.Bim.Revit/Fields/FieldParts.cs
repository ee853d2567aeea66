/*
 * Holds the parts a user entered for one classification field as nullable properties, where null
 * means that part was not given. Names and ToString list which parts are set, Describe pairs each
 * set part with a quoted or formatted value, and MainValue picks one part's plain value by a form
 * key. Names and Describe walk the parts in the same fixed order with the same keys. The static
 * helpers FormatNumber, QuoteText and FormatFlag do the shared formatting, and every key and
 * marker comes from Resources.StringTable.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Caltania.Bim.Fields
{
    /// <summary>
    /// Everything the user typed into one classification field.
    /// </summary>
    public sealed class FieldParts
    {
        /// <summary>
        /// Turns a number into its canonical form: a whole number below 1e16 is written
        ///  as an integer with a suffix, anything else with the configured format.
        /// </summary>
        internal static string FormatNumber(double k)
        {
            // 42.0 gives "42" plus the Jq suffix. NaN fails the Floor test and Infinity fails the
            // 1e16 bound, so both take the format path below. The bound also keeps the long cast
            // far inside the range of long.
            if (k == System.Math.Floor(k) && System.Math.Abs(k) < 1e16)
                return ((long)k).ToString(CultureInfo.InvariantCulture) + Resources.StringTable.Jq();
            // A fractional value such as 2.5 is written with the JR format, and then every Jr text
            // in the result is replaced by JS.
            return k.ToString(Resources.StringTable.JR(), CultureInfo.InvariantCulture)
                   .Replace(Resources.StringTable.Jr(), Resources.StringTable.JS());
        }

        /// <summary>
        /// Every part is null here, so IsEmpty is true for this shared instance.
        /// </summary>
        public static readonly FieldParts None = new FieldParts();

        //  Numeric entry.
        public double? Value { get; set; }

        //  Whether the numeric entry is written as an integer.
        public bool IsInteger { get; set; }

        //  Yes or no entry.
        public bool? Flag { get; set; }

        //  Mandatory-information marker.
        public bool? Filled { get; set; }

        //  Property default.
        public bool? Default { get; set; }

        //  Fill code.
        public string Code { get; set; }

        //  Internal source path.
        public string Source { get; set; }

        //  Explicit classification number.
        public int? Number { get; set; }

        public string Fingerprint { get; set; }

        public string Identifier { get; set; }

        //  Visible informational text.
        public string Text { get; set; }

        public IReadOnlyList<string> Codes { get; set; }
        public string Designation { get; set; }

        public bool IsEmpty
        {
            get
            {
                // IsInteger is not checked because it only says how Value is written.
                return !Value.HasValue && !Flag.HasValue && !Filled.HasValue && !Default.HasValue
                       && Code == null && Source == null && !Number.HasValue && Fingerprint == null
                       && Codes == null && Designation == null && Identifier == null && Text == null;
            }
        }

        /// <summary>
        /// Yields one key for each part that is set. ToString joins these keys.
        /// </summary>
        public IEnumerable<string> Names()
        {
            if (Value.HasValue) yield return Resources.StringTable.ha();
            if (Flag.HasValue) yield return Resources.StringTable.hH();
            if (Filled.HasValue) yield return Resources.StringTable.hB();
            if (Default.HasValue) yield return Resources.StringTable.hb();
            if (Code != null) yield return Resources.StringTable.ResourceString92();
            if (Source != null) yield return Resources.StringTable.hc();
            if (Number.HasValue) yield return Resources.StringTable.hD();
            if (Fingerprint != null) yield return Resources.StringTable.hd();
            if (Codes != null) yield return Resources.StringTable.hF();
            if (Designation != null) yield return Resources.StringTable.hE();
            if (Identifier != null) yield return Resources.StringTable.hh();
            if (Text != null) yield return Resources.StringTable.hA();
        }

        /// <summary>
        /// Compares form to one table key per part and returns that part's plain text. Default,
        /// Source and Number have no branch, so those forms and any unknown form give an empty
        /// string.
        /// </summary>
        public string MainValue(string form)
        {
            if (form == Resources.StringTable.ResourceString92())
                return Code ?? string.Empty;
            if (form == Resources.StringTable.hH())
            {
                // An unset Flag gives an empty string.
                if (!Flag.HasValue) return string.Empty;
                return Flag.Value ? Resources.StringTable.JQ() : Resources.StringTable.Jp();
            }
            if (form == Resources.StringTable.hE())
                return Designation ?? Fingerprint ?? string.Empty;
            if (form == Resources.StringTable.hd())
                return Fingerprint ?? string.Empty;
            if (form == Resources.StringTable.hF())
                return Codes == null ? string.Empty : string.Join(Resources.StringTable.JP(), Codes);
            // An unset Filled is read as false here, so it gives the Jp text rather than an empty
            // string.
            if (form == Resources.StringTable.hB())
                return Filled.GetValueOrDefault() ? Resources.StringTable.JQ() : Resources.StringTable.Jp();
            if (form == Resources.StringTable.HZ())
            {
                if (!Value.HasValue) return string.Empty;
                double k = Value.Value;
                // With Value 5, IsInteger true gives "5", while false goes through FormatNumber
                // and gives "5" plus the Jq suffix.
                return IsInteger ? ((long)k).ToString(CultureInfo.InvariantCulture) : FormatNumber(k);
            }
            if (form == Resources.StringTable.hh())
                return Identifier ?? string.Empty;
            if (form == Resources.StringTable.Hy())
                return Text ?? string.Empty;
            return string.Empty;
        }

        public override string ToString()
        {
            // Writes the set part names joined by ii, between the Js and JT markers.
            return Resources.StringTable.Js() + string.Join(Resources.StringTable.ii(), Names()) + Resources.StringTable.JT();
        }

        public IEnumerable<KeyValuePair<string, string>> Describe()
        {
            if (Value.HasValue)
            {
                double m = Value.Value;
                // Unlike FormatNumber, this adds no suffix and does no Jr replacement.
                string x = IsInteger
                    ? ((long)m).ToString(CultureInfo.InvariantCulture)
                    : m.ToString(Resources.StringTable.JR(), CultureInfo.InvariantCulture);
                yield return new KeyValuePair<string, string>(Resources.StringTable.ha(), x);
            }
            if (Flag.HasValue)
                yield return new KeyValuePair<string, string>(Resources.StringTable.hH(), FormatFlag(Flag.Value));
            if (Filled.HasValue)
                yield return new KeyValuePair<string, string>(Resources.StringTable.hB(), FormatFlag(Filled.Value));
            if (Default.HasValue)
                yield return new KeyValuePair<string, string>(Resources.StringTable.hb(), FormatFlag(Default.Value));
            if (Code != null)
                yield return new KeyValuePair<string, string>(Resources.StringTable.ResourceString92(), QuoteText(Code));
            if (Source != null)
                yield return new KeyValuePair<string, string>(Resources.StringTable.hc(), QuoteText(Source));
            if (Number.HasValue)
                yield return new KeyValuePair<string, string>(Resources.StringTable.hD(), Number.Value.ToString(CultureInfo.InvariantCulture));
            if (Fingerprint != null)
                yield return new KeyValuePair<string, string>(Resources.StringTable.hd(), QuoteText(Fingerprint));
            // Each code is quoted on its own, then the codes are joined by kB and wrapped in Hd
            // and HE.
            if (Codes != null)
                yield return new KeyValuePair<string, string>(Resources.StringTable.hF(),
                    Resources.StringTable.Hd() + string.Join(Resources.StringTable.kB(), Codes.Select(QuoteText)) + Resources.StringTable.HE());
            if (Designation != null)
                yield return new KeyValuePair<string, string>(Resources.StringTable.hE(), QuoteText(Designation));
            if (Identifier != null)
                yield return new KeyValuePair<string, string>(Resources.StringTable.hh(), QuoteText(Identifier));
            if (Text != null)
                yield return new KeyValuePair<string, string>(Resources.StringTable.hA(), QuoteText(Text));
        }

        /// <summary>
        /// Wraps k in double quotes. Its Length is read first, so k must not be null.
        /// </summary>
        internal static string QuoteText(string k)
        {
            StringBuilder l = new StringBuilder(k.Length + 2).Append('"');
            foreach (char o in k)
            {
                // Quotes and backslashes get a backslash in front, so a"b becomes "a\"b".
                if (o == '"' || o == '\\')
                    l.Append('\\').Append(o);
                else if (o < ' ')
                    l.Append(Resources.StringTable.Jt()).Append(((int)o).ToString(Resources.StringTable.JU(), CultureInfo.InvariantCulture));
                else
                    l.Append(o);
            }
            return l.Append('"').ToString();
        }

        /// <summary>
        /// Uses the same Jp and JQ texts that MainValue gives for flags.
        /// </summary>
        internal static string FormatFlag(bool k)
        {
            if (!k)
                return Resources.StringTable.Jp();
            return Resources.StringTable.JQ();
        }
    }
}
