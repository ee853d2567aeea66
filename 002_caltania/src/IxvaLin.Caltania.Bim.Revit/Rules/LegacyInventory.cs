/*
 * Converts an inventory package into one dict row per section for a rule set that reads the older
 * layout, and Files turns each row into JSON text keyed by the section's file name. For each
 * section, Sections writes shared header keys and then checks the section's state. A collected
 * section gets its message lowered by reflection in Lower, with fallback values added by
 * Fingerprint. A section with no message, no state or any other status gets a status and a reason
 * instead of fields. All tables here are static and read-only, so the methods keep no state
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caltania.Bim.Inventory.V2;
using Caltania.Rules.Engine.Py;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Resources;

namespace Caltania.Bim.Rules
{
    /// <summary>
    /// Lowers the schema-2 inventory to the schema-1 dict shape the existing rule set reads.
    /// </summary>
    public static class LegacyInventory
    {
        public const string LegacyVersion = "1.0";

        /// <summary>
        /// Stands in for a name the model did not fill.
        /// </summary>
        public const string FilledName = "(filled)";

        /// <summary>
        /// Full protobuf field names, each built from the same prefix, that Lower and Fingerprint
        /// skip; ordinal comparison means only an exact FullName match is skipped.
        /// </summary>
        private static readonly HashSet<string> Reserved = new HashSet<string>(new[]
        {
            StringTable.xE(), StringTable.xe(), StringTable.xF(), StringTable.xf(), StringTable.xG(),
            StringTable.xg(), StringTable.xH(), StringTable.xh(), StringTable.xI(), StringTable.xi(),
            StringTable.xJ(), StringTable.xj(), StringTable.xK(), StringTable.xk(), StringTable.xL(),
            StringTable.xl(), StringTable.xM(), StringTable.xm(), StringTable.xN(), StringTable.xn()
        }.Select(name => StringTable.amo() + name), StringComparer.Ordinal);

        /// <summary>
        /// A repeated field named here is left out of the row when its list is empty, instead of
        /// being written as an empty list.
        /// </summary>
        private static readonly HashSet<string> RepeatedScalars = new HashSet<string>(new[] { StringTable.xO() }, StringComparer.Ordinal);

        private const string InventoryPackagePrefix = "caltania.bim.inventory.v2.";

        /// <summary>
        /// The order of this array fixes the order of the rows Sections returns; each getter may
        /// yield null, which Sections treats as a section not collected.
        /// </summary>
        private static readonly (string File, Func<InventoryPackage, IMessage> Message)[] SectionParts =
        {
            (StringTable.XZ(), package => package.ProjectInfo),
            (StringTable.sk(), package => package.Elements),
            (StringTable.sL(), package => package.Schedules),
            (StringTable.xo(), package => package.SheetsAndAnnotations)
        };

        /// <summary>
        /// A wall function missing from this table lowers to None rather than to a number, as
        /// MappedScalar shows.
        /// </summary>
        private static readonly Dictionary<WallFunction, int> WallFunctionCodes = new Dictionary<WallFunction, int>
        {
            [WallFunction.Interior] = 0,
            [WallFunction.Exterior] = 1,
            [WallFunction.Foundation] = 2,
            [WallFunction.Retaining] = 3,
            [WallFunction.Soffit] = 4,
            [WallFunction.CoreShaft] = 5
        };

        public static IReadOnlyDictionary<string, string> Files(InventoryPackage package)
        {
            // ToDictionary throws on a repeated key, so the file names in SectionParts must
            // differ.
            return Sections(package).ToDictionary(kv => kv.Key, kv => PyJson.Dumps(kv.Value, false), StringComparer.Ordinal);
        }

        public static IReadOnlyList<KeyValuePair<string, PyValue>> Sections(InventoryPackage package)
        {
            if (package == null)
            {
                throw new ArgumentNullException(StringTable.XX());
            }
            var rows = new List<KeyValuePair<string, PyValue>>();
            foreach (var part in SectionParts)
            {
                var file = part.File;
                var message = part.Message(package);
                var row = new PyDict();
                // The header keys are set before the section's own fields are copied in below.
                row.Set(StringTable.Xx(), PyValue.Str(StringTable.XY()));
                row.Set(StringTable.Lr(), PyValue.Str(file));
                row.Set(StringTable.If(), PyValue.Str(package.Platform));
                row.Set(StringTable.Xy(), PyValue.Str(package.ModelId));
                // A null state comes from a null message, a message without the state field, or a
                // field value that is not a SectionState; any of these, or a status other than
                // Collected, takes the else branch.
                var state = message == null ? null : ReadState(message);
                if (message != null && state?.Status == SectionStatus.Collected)
                {
                    var fields = Lower(message);
                    // Fingerprint runs before the copy so that its fallback values reach the row
                    // too.
                    Fingerprint(message, fields);
                    foreach (var key in fields.Keys)
                    {
                        // The raw state field is not copied; its status and item count are written
                        // as separate keys further down.
                        if (key != StringTable.ResourceString89())
                        {
                            row.Set(key, fields[key]);
                        }
                    }
                    // Only the section whose file matches the first SectionParts entry gets the
                    // host block; a null Host is lowered from an empty HostInfo, so the four keys
                    // still get default values.
                    if (file == StringTable.XZ())
                    {
                        var host = Lower(package.Host ?? new HostInfo());
                        var legacy = new PyDict();
                        foreach (var id in new[] { StringTable.iz(), StringTable.Xz(), StringTable.KT(), StringTable.xA() })
                        {
                            legacy.Set(id, host[id]);
                        }
                        row.Set(StringTable.xa(), PyValue.Dict(legacy));
                    }
                    row.Set(StringTable.NH(), PyValue.Str(StringTable.Lp()));
                    // state cannot be null here, because the Collected check above passed.
                    row.Set(StringTable.xB(), PyValue.Int(state.ItemCount));
                }
                else
                {
                    row.Set(StringTable.NH(), PyValue.Str(StringTable.xb()));
                    // With no state at all, the reason falls back to the same StringTable.iX()
                    // value used as a default elsewhere.
                    row.Set(StringTable.Lf(), PyValue.Str(state?.NotCollectedReason ?? StringTable.iX()));
                }
                rows.Add(new KeyValuePair<string, PyValue>(file, PyValue.Dict(row)));
            }
            return rows;
        }

        private static SectionState ReadState(IMessage message)
        {
            // The state is looked up by field name, so any section message type that declares that
            // field works without a cast.
            var field = message.Descriptor.FindFieldByName(StringTable.ResourceString89());
            return field == null ? null : field.Accessor.GetValue(message) as SectionState;
        }

        private static PyDict Lower(IMessage message)
        {
            var row = new PyDict();
            // Fields are visited in declaration order, so keys are set in that order.
            foreach (var field in message.Descriptor.Fields.InDeclarationOrder())
            {
                if (Reserved.Contains(field.FullName))
                {
                    continue;
                }
                var value = field.Accessor.GetValue(message);
                // Repeated message items go through LowerCell and repeated scalars through
                // ScalarValue; MappedScalar is never applied to list items.
                if (field.IsRepeated)
                {
                    var list = new List<PyValue>();
                    foreach (var item in (System.Collections.IEnumerable)value)
                    {
                        list.Add(field.FieldType == FieldType.Message ? LowerCell((IMessage)item) : ScalarValue(field, item));
                    }
                    // Example: an empty repeated field listed in RepeatedScalars is omitted, while
                    // an empty field not listed is written as [].
                    if (list.Count != 0 || !RepeatedScalars.Contains(field.FullName))
                    {
                        row.Set(field.JsonName, PyValue.List(list));
                    }
                    continue;
                }
                PyValue lowered;
                // An unset presence-tracked field always ends up None, because MappedScalar with
                // null returns None for both fields it maps and null for the rest.
                if (field.HasPresence && !field.Accessor.HasValue(message))
                {
                    lowered = MappedScalar(field, null) ?? PyValue.None;
                }
                else if (field.FieldType == FieldType.Message)
                {
                    // Sub-messages reach this branch only when set, since message fields track
                    // presence and unset ones take the branch above.
                    lowered = PyValue.Dict(Lower((IMessage)value));
                }
                else
                {
                    var mapped = MappedScalar(field, value);
                    // A string equal to StringTable.iX() lowers to None instead of a string;
                    // MappedScalar is tried first, so enum codes win over the raw enum number.
                    lowered = mapped ?? (field.FieldType == FieldType.String && (string)value == StringTable.iX() ? PyValue.None : ScalarValue(field, value));
                }
                row.Set(field.JsonName, lowered);
            }
            return row;
        }

        /// <summary>
        /// A schedule row is a list of cell strings, one per column.
        /// </summary>
        private static PyValue LowerCell(IMessage message)
        {
            var cells = message as ScheduleRow;
            // A ScheduleRow becomes a flat list of cell strings, not a dict, and Fingerprint later
            // skips it because it is not a dict.
            return cells == null ? PyValue.Dict(Lower(message)) : PyValue.List(cells.Cells.Select(PyValue.Str).ToList());
        }

        /// <summary>
        /// Returning null means the field is not mapped, as distinct from a mapped field that
        /// yields None.
        /// </summary>
        private static PyValue MappedScalar(FieldDescriptor field, object value)
        {
            if (field.FullName == StringTable.xC())
            {
                // Example: Exterior lowers to 1 and Soffit to 4, while any enum value not in
                // WallFunctionCodes lowers to None.
                return value is WallFunction wall && WallFunctionCodes.TryGetValue(wall, out var code) ? PyValue.Int(code) : PyValue.None;
            }
            if (field.FullName == StringTable.xc())
            {
                // Only Instance and Type map to their two strings; every other source, and a null
                // value, lowers to None.
                return value is ParameterSource source
                    ? source == ParameterSource.Instance ? PyValue.Str(StringTable.lR()) :
                      source == ParameterSource.Type ? PyValue.Str(StringTable.lr()) : PyValue.None
                    : PyValue.None;
            }
            return null;
        }

        /// <summary>
        /// Each case unboxes to the exact CLR type protobuf uses for that field type, so a
        /// mismatched case would throw InvalidCastException; types not listed, such as bytes, throw
        /// NotSupportedException.
        /// </summary>
        private static PyValue ScalarValue(FieldDescriptor field, object value)
        {
            switch (field.FieldType)
            {
                case FieldType.String:   return PyValue.Str((string)value);
                case FieldType.Bool:     return PyValue.Bool((bool)value);
                case FieldType.Double:   return PyValue.Float((double)value);
                case FieldType.Float:    return PyValue.Float((float)value);
                case FieldType.Int32:
                case FieldType.SFixed32:
                case FieldType.SInt32:   return PyValue.Int((int)value);
                case FieldType.Int64:
                case FieldType.SFixed64:
                case FieldType.SInt64:   return PyValue.Int((long)value);
                case FieldType.UInt32:
                case FieldType.Fixed32:  return PyValue.Int((uint)value);
                case FieldType.UInt64:
                // In an unchecked context a uint64 above long.MaxValue wraps to a negative number,
                // e.g. 2^63 becomes -2^63.
                case FieldType.Fixed64:  return PyValue.Int((long)(ulong)value);
                // Convert.ToInt64 on a boxed enum yields its underlying number, so unknown enum
                // values still lower.
                case FieldType.Enum:     return PyValue.Int(Convert.ToInt64(value, System.Globalization.CultureInfo.InvariantCulture));
                default:                 throw new NotSupportedException(StringTable.xD() + field.FieldType);
            }
        }

        /// <summary>
        /// Walks the original message beside its lowered dict, writing fallback values where a
        /// plain field is empty, then recurses into sub-messages paired with their lowered dicts.
        /// </summary>
        private static void Fingerprint(IMessage message, PyDict row)
        {
            switch (message)
            {
                case Room room:
                    // The fingerprint is written only when the number itself is empty, so a real
                    // number is never replaced.
                    if (room.Number.Length == 0 && room.NumberFingerprint.Length > 0)
                    {
                        row.Set(StringTable.hD(), PyValue.Str(room.NumberFingerprint));
                    }
                    break;
                case Sheet sheet:
                    if (sheet.Number.Length == 0 && sheet.NumberFingerprint.Length > 0)
                    {
                        row.Set(StringTable.hD(), PyValue.Str(sheet.NumberFingerprint));
                    }
                    // An empty sheet name flagged as filled gets a fixed placeholder string.
                    if (sheet.Name.Length == 0 && sheet.NameFilled)
                    {
                        row.Set(StringTable.lg(), PyValue.Str(StringTable.xd()));
                    }
                    break;
                case TextNote note:
                    if (note.Text.Length == 0 && note.TextCodes.Count > 0)
                    {
                        // Text codes are joined with a separator into one string, but only when
                        // the text itself is empty.
                        row.Set(StringTable.hA(), PyValue.Str(string.Join(StringTable.ResourceString21(), note.TextCodes)));
                    }
                    break;
            }
            foreach (var field in message.Descriptor.Fields.InDeclarationOrder())
            {
                // Only message-typed fields that Lower actually wrote into the row are followed.
                if (field.FieldType != FieldType.Message || Reserved.Contains(field.FullName) || !row.TryGet(field.JsonName, out var detail))
                {
                    continue;
                }
                if (field.IsRepeated)
                {
                    if (detail.Kind != PyKind.List)
                    {
                        continue;
                    }
                    var items = (System.Collections.IList)field.Accessor.GetValue(message);
                    // Math.Min keeps the index inside both the source list and its lowered list,
                    // and items whose lowered form is not a dict are skipped.
                    for (int i = 0; i < Math.Min(items.Count, detail.AsList.Count); i++)
                    {
                        if (detail.AsList[i].Kind == PyKind.Dict)
                        {
                            Fingerprint((IMessage)items[i], detail.AsList[i].AsDict);
                        }
                    }
                }
                else if (field.Accessor.HasValue(message) && detail.Kind == PyKind.Dict)
                {
                    // A set sub-message is matched to its nested dict only when Lower produced a
                    // dict for it.
                    Fingerprint((IMessage)field.Accessor.GetValue(message), detail.AsDict);
                }
            }
        }
    }
}
