/*
 * Flattens a protobuf message tree into privacy items. Read walks every field depth-first. Each
 * set scalar field is kept in one of two ways: the FieldWhitelist matches it on a key made of the
 * snake-cased message name joined to the field name, or it is a suffixed companion of a base field
 * that the AllowedParts map permits. AllowedParts builds that map from a JSON fields document.
 * Within one message, a base field and its companions share one FieldPartsBuilder under the same
 * key, and each builder becomes one PackageItem once that message's fields are done. Fields that
 * match neither route, or hold an invalid value, are reported as strings in the walk's unknown
 * list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Caltania.Foundation;
using Caltania.Privacy.Fields;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Resources;

namespace Caltania.Bim.Privacy;

public static class PackageFields
{
	/// <summary>
	/// Part names that TryMatchSuffix checks, in this order, as field-name endings; the first one
	/// that the base field allows wins.
	/// </summary>
	private static readonly string[] PartSuffixes = new string[]
	{
		StringTable.ResourceString785(),
		StringTable.ResourceString787(),
		StringTable.ResourceString786(),
		StringTable.ResourceString782(),
		StringTable.ResourceString783(),
		StringTable.ResourceString790()
	};

	/// <summary>
	/// Indexed by the integer value of a source companion field. Index 0 holds null, and Walk
	/// reports 0 or any index past the end as unknown, so only indices 1 to 3 ever reach SetSource.
	/// </summary>
	private static readonly string?[] Sources = new string?[]
	{
		null,
		StringTable.ResourceString766(),
		StringTable.ResourceString767(),
		StringTable.ResourceString768()
	};

	/// <summary>
	/// Starts the walk at the root with an empty path, so top-level paths are bare field names. It
	/// returns the matched items together with the unknown-field messages.
	/// </summary>
	public static PackageWalk Read(IMessage package, FieldWhitelist whitelist, IReadOnlyDictionary<string, IReadOnlyCollection<string>> allowedParts)
	{
		var list = new List<PackageItem>();
		var list2 = new List<string>();
		Walk(package, string.Empty, new PrivacyContext(whitelist, allowedParts), list, list2);
		return new PackageWalk(list, list2);
	}

	public static IReadOnlyDictionary<string, IReadOnlyCollection<string>> AllowedParts(JsonNode fieldsDocument)
	{
		Dictionary<string, IReadOnlyCollection<string>> dictionary = new Dictionary<string, IReadOnlyCollection<string>>(StringComparer.Ordinal);
		// Each property of this section becomes one entry. Its key is what TryMatchSuffix looks
		// up: the snake-cased message name joined to the base field name. A missing type reads as
		// empty and falls through to be used as a part name itself.
		foreach (KeyValuePair<string, JsonNode> property in fieldsDocument[StringTable.ResourceString775()].Properties)
		{
			JsonNode value = property.Value;
			string text = value[StringTable.ResourceString776()].AsString() ?? string.Empty;
			HashSet<string> hashSet = new HashSet<string>(StringComparer.Ordinal);
			string? text2;
			// Two type names map to the parts that ApplyField routes to SetText and SetValue, a
			// third allows no base part, and any other type is used as the part name itself.
			if (text == StringTable.ResourceString777())
			{
				text2 = StringTable.ResourceString780();
			}
			else if (text == StringTable.ResourceString778())
			{
				text2 = StringTable.ResourceString781();
			}
			else if (text == StringTable.ResourceString779())
			{
				text2 = null;
			}
			else
			{
				text2 = text;
			}
			string? text3 = text2;
			if (text3 != null)
			{
				hashSet.Add(text3);
			}
			// The remaining checks add companion parts only for the types or boolean flags that
			// support them; GetValueOrDefault makes a missing or non-bool flag count as false.
			if (value[StringTable.ResourceString782()].AsBool().GetValueOrDefault() || text == StringTable.ResourceString782())
			{
				hashSet.Add(StringTable.ResourceString782());
			}
			if (text == StringTable.ResourceString782() && value[StringTable.ResourceString783()].Kind != JsonKind.Missing)
			{
				hashSet.Add(StringTable.ResourceString783());
			}
			// The source companion is allowed whenever a code-typed entry has this property at
			// all, whatever its value.
			if (text == StringTable.ResourceString92() && value[StringTable.ResourceString784()].Kind != JsonKind.Missing)
			{
				hashSet.Add(StringTable.ResourceString785());
			}
			if (text == StringTable.ResourceString92() && value[StringTable.ResourceString786()].AsBool().GetValueOrDefault())
			{
				hashSet.Add(StringTable.ResourceString786());
			}
			// Fingerprint is allowed either by its own flag or by a designation-typed entry whose
			// sub-kind names it.
			if (value[StringTable.ResourceString787()].AsBool().GetValueOrDefault() || (text == StringTable.ResourceString788() && value[StringTable.ResourceString789()].AsString() == StringTable.ResourceString787()))
			{
				hashSet.Add(StringTable.ResourceString787());
			}
			dictionary[property.Key] = hashSet;
		}
		return dictionary;
	}

	/// <summary>
	/// Lower-cases ASCII capitals and puts an underscore before a capital only when it follows a
	/// lowercase letter or a digit. For example HttpRequest2X becomes http_request2_x, while ABC
	/// becomes abc with no underscores. Other characters, including non-ASCII capitals, pass
	/// through unchanged.
	/// </summary>
	public static string Snake(string name)
	{
		StringBuilder stringBuilder = new StringBuilder(name.Length + 4);
		for (int i = 0; i < name.Length; i++)
		{
			char c = name[i];
			if (c >= 'A' && c <= 'Z')
			{
				bool num = i > 0;
				if (num)
				{
					char c2 = name[i - 1];
					num = (c2 >= 'a' && c2 <= 'z') || (c2 >= '0' && c2 <= '9');
				}
				if (num)
				{
					stringBuilder.Append('_');
				}
				stringBuilder.Append((char)(c + 32));
			}
			else
			{
				stringBuilder.Append(c);
			}
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Recurses into message fields as they come, collects scalar fields into builders keyed by
	/// whitelist form, and emits the builders at the end. The own map is local to this call, so
	/// parts never merge across message instances, not even between repeated siblings.
	/// </summary>
	private static void Walk(IMessage message, string bimPath, PrivacyContext cursus, List<PackageItem> items, List<string> unknown)
	{
		MessageDescriptor descriptor = message.Descriptor;
		string arg = Snake(descriptor.Name);
		Dictionary<string, (string, FieldPartsBuilder)> own = new Dictionary<string, (string, FieldPartsBuilder)>(StringComparer.Ordinal);
		foreach (FieldDescriptor item2 in descriptor.Fields.InFieldNumberOrder())
		{
			// bimPath tracks the location in the instance tree, while the whitelist key below is
			// built from the message type name, so the same key can appear at many paths.
			string text = ((bimPath.Length == 0) ? item2.Name : (bimPath + StringTable.ResourceString730() + item2.Name));
			object value = item2.Accessor.GetValue(message);
			if (item2.FieldType == FieldType.Message)
			{
				if (item2.IsRepeated)
				{
					int num = 0;
					foreach (IMessage item3 in (System.Collections.IEnumerable)value!)
					{
						// Each element gets its zero-based index wrapped in the two separator
						// strings; the first element extends the path with index 0.
						Walk(item3, text + StringTable.ResourceString735() + num++.ToString(CultureInfo.InvariantCulture) + StringTable.ResourceString736(), cursus, items, unknown);
					}
				}
				else if (value is IMessage message2)
				{
					Walk(message2, text, cursus, items, unknown);
				}
				continue;
			}
			// Empty repeated fields and singular fields left at their default are skipped
			// entirely, so they appear neither as items nor as unknown.
			List<object>? list = null;
			if (item2.IsRepeated)
			{
				list = ((System.Collections.IEnumerable)value!).Cast<object>().ToList();
				if (list.Count == 0)
				{
					continue;
				}
			}
			else if (!IsSet(message, item2, value))
			{
				continue;
			}
			string item = arg + StringTable.ResourceString730() + item2.Name;
			string? fieldForm = cursus.Whitelist.FormOf(item);
			if (fieldForm != null)
			{
				string? text2 = PartFor(fieldForm, item2);
				// A form that PartFor cannot map, or a codes form on a singular field, is reported
				// as unknown instead of being stored.
				if (text2 == null || (text2 == StringTable.ResourceString790() && !item2.IsRepeated))
				{
					unknown.Add(text + StringTable.ResourceString20() + item + StringTable.ResourceString791());
					continue;
				}
				// Repeated scalars other than codes produce one separate item per element, each
				// with its own indexed path and a fresh builder, bypassing the shared own map.
				if (list != null && text2 != StringTable.ResourceString790())
				{
					for (int i = 0; i < list.Count; i++)
					{
						FieldPartsBuilder value2 = new FieldPartsBuilder();
						value2.ApplyField(text2, Normalize(item2, list[i]), IsNumeric(item2));
						items.Add(new PackageItem(item, value2.ToParts(), text + StringTable.ResourceString735() + i.ToString(CultureInfo.InvariantCulture) + StringTable.ResourceString736()));
					}
					continue;
				}
				// The first field to claim a key fixes the path stored with it; later companions
				// of the same key only add parts to the builder.
				var (text3, a2) = GetOrAdd(own, item, text);
				if (text2 == StringTable.ResourceString790())
				{
					// For a singular field this wraps the value's string form in a one-element
					// list; for repeated codes the cast expects every element to be a string.
					a2.Codes = (System.Collections.Generic.IReadOnlyList<string>)(from v in list ?? new List<object>(new object[] { Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty }) select (string)v).ToList();
				}
				else
				{
					a2.ApplyField(text2, Normalize(item2, value), IsNumeric(item2));
				}
				continue;
			}
			// A field that is not on the whitelist may still be a companion. Its name must end
			// with the separator plus one of PartSuffixes, and its base entry must allow that
			// part.
			if (!TryMatchSuffix(item2.Name, arg, cursus, out string text4, out string text5))
			{
				unknown.Add(text + StringTable.ResourceString20() + item + StringTable.ResourceString792());
				continue;
			}
			// The root prefix and its separator are stripped from the matched key, so the
			// companion reports the base field's path, not its own.
			string bimPath2 = ((bimPath.Length == 0) ? text4.Substring(arg.Length + 1) : (bimPath + StringTable.ResourceString730() + text4.Substring(arg.Length + 1)));
			var (_, own2) = GetOrAdd(own, text4, bimPath2);
			if (text5 == StringTable.ResourceString785())
			{
				// A value of 2 selects Sources[2], while 0, negatives, or 4 and above are reported
				// as unknown.
				int num2 = Convert.ToInt32(value, CultureInfo.InvariantCulture);
				if (num2 <= 0 || num2 >= Sources.Length)
				{
					unknown.Add(text + StringTable.ResourceString20() + item + StringTable.ResourceString793());
				}
				else
				{
					own2.SetSource(Sources[num2]);
				}
			}
			else if (text5 == StringTable.ResourceString790())
			{
				// A singular codes companion sets Codes to null, because list is only filled for
				// repeated fields.
				own2.Codes = list?.Select((o) => (string)o).ToList();
			}
			else
			{
				own2.ApplyField(text5, Normalize(item2, value), IsNumeric(item2));
			}
		}
		// These grouped items are added after all items from this message's nested messages.
		foreach (KeyValuePair<string, (string, FieldPartsBuilder)> item4 in own)
		{
			items.Add(new PackageItem(item4.Key, item4.Value.Item2.ToParts(), item4.Value.Item1));
		}
	}

	/// <summary>
	/// Returns the existing tuple when the form is already present. The builder is a reference
	/// type, so changes made through the returned tuple land in the stored entry.
	/// </summary>
	private static (string, FieldPartsBuilder) GetOrAdd(Dictionary<string, (string, FieldPartsBuilder)> own, string form, string bimPath)
	{
		if (!own.TryGetValue(form, out (string, FieldPartsBuilder) value))
		{
			value = (bimPath, new FieldPartsBuilder());
			own[form] = value;
		}
		return value;
	}

	/// <summary>
	/// Fields with explicit presence use HasValue, so a set zero still counts. Other fields count
	/// only when they differ from their type's default, so an enum at number 0 or an empty string
	/// is treated as unset.
	/// </summary>
	private static bool IsSet(IMessage message, FieldDescriptor descriptor, object? value)
	{
		if (descriptor.HasPresence)
		{
			return descriptor.Accessor.HasValue(message);
		}
		return value switch
		{
			string s => s.Length > 0,
			bool b => b,
			double d => d != 0d,
			float f => f != 0f,
			int i => i != 0,
			long l => l != 0L,
			uint u => u != 0u,
			ulong ul => ul != 0ul,
			ByteString bytes => !bytes.IsEmpty,
			Enum e => Convert.ToInt32(e, CultureInfo.InvariantCulture) != 0,
			_ => value != null,
		};
	}

	/// <summary>
	/// Maps a whitelist form to the part name that ApplyField or Walk expects. Most forms map to
	/// themselves, two map to the text and value parts, and the filled form is accepted only on
	/// bool fields. Unknown forms give null, which Walk reports.
	/// </summary>
	private static string? PartFor(string form, FieldDescriptor field)
	{
		return form switch
		{
			_ when form == StringTable.ResourceString92() => StringTable.ResourceString92(),
			_ when form == StringTable.ResourceString794() => StringTable.ResourceString794(),
			_ when form == StringTable.ResourceString788() => StringTable.ResourceString788(),
			_ when form == StringTable.ResourceString787() => StringTable.ResourceString787(),
			_ when form == StringTable.ResourceString790() => StringTable.ResourceString790(),
			_ when form == StringTable.ResourceString795() => StringTable.ResourceString795(),
			_ when form == StringTable.ResourceString777() => StringTable.ResourceString780(),
			_ when form == StringTable.ResourceString778() => StringTable.ResourceString781(),
			_ when form == StringTable.ResourceString782() => (field.FieldType == FieldType.Bool) ? StringTable.ResourceString782() : null,
			_ => null,
		};
	}

	/// <summary>
	/// Tries suffixes in PartSuffixes order and needs the name to be strictly longer than separator
	/// plus suffix, so a name that is only the suffix never matches. On failure both outputs are
	/// empty strings.
	/// </summary>
	private static bool TryMatchSuffix(string name, string root, PrivacyContext cursus, out string bimPath, out string key)
	{
		string[] array = PartSuffixes;
		foreach (string text in array)
		{
			string text2 = StringTable.ResourceString796() + text;
			if (name.Length > text2.Length && name.EndsWith(text2, StringComparison.Ordinal))
			{
				string key2 = root + StringTable.ResourceString730() + name.Substring(0, name.Length - text2.Length);
				if (cursus.AllowedParts.TryGetValue(key2, out IReadOnlyCollection<string> source) && source.Contains<string>(text))
				{
					bimPath = key2;
					key = text;
					return true;
				}
			}
		}
		bimPath = (key = string.Empty);
		return false;
	}

	/// <summary>
	/// Only integer field types count; float, double and enums give false, so ValueIsInteger stays
	/// false for them.
	/// </summary>
	private static bool IsNumeric(FieldDescriptor field)
	{
		return field.FieldType switch
		{
			FieldType.Int32 => true, 
			FieldType.Int64 => true, 
			FieldType.UInt32 => true, 
			FieldType.UInt64 => true, 
			FieldType.SInt32 => true, 
			FieldType.SInt64 => true, 
			FieldType.Fixed32 => true, 
			FieldType.Fixed64 => true, 
			FieldType.SFixed32 => true, 
			FieldType.SFixed64 => true, 
			_ => false, 
		};
	}

	/// <summary>
	/// Enum values become their declared names; a number with no declared name, such as 7 when only
	/// 0 to 3 exist, becomes the string 7.
	/// </summary>
	private static object Normalize(FieldDescriptor descriptor, object value)
	{
		if (descriptor.FieldType != FieldType.Enum)
		{
			return value;
		}
		int number = Convert.ToInt32(value, CultureInfo.InvariantCulture);
		return descriptor.EnumType.FindValueByNumber(number)?.Name ?? number.ToString(CultureInfo.InvariantCulture);
	}

	private sealed record PrivacyContext(FieldWhitelist Whitelist, IReadOnlyDictionary<string, IReadOnlyCollection<string>> AllowedParts);

	/// <summary>
	/// Collects the parts of one item. Each setter overwrites, so when two fields feed the same
	/// part, the one later in field-number order wins.
	/// </summary>
	private sealed class FieldPartsBuilder
	{
		private double? _value;

		private bool _valueIsInteger;

		private bool? _flag;

		private bool? _filled;

		private bool? _default;

		private string? _code;

		private string? _source;

		private int? _number;

		private IReadOnlyList<string>? _codes;

		private string? _designation;

		private string? _fingerprint;

		private string? _identifier;

		private string? _text;

		public double? GetValue()
		{
			return _value;
		}

		public void SetValue(double? value)
		{
			_value = value;
		}

		public bool GetValueIsInteger()
		{
			return _valueIsInteger;
		}

		public void SetValueIsInteger(bool value)
		{
			_valueIsInteger = value;
		}

		public bool? GetFlag()
		{
			return _flag;
		}

		public void SetFlag(bool? value)
		{
			_flag = value;
		}

		public bool? GetFilled()
		{
			return _filled;
		}

		public void SetFilled(bool? value)
		{
			_filled = value;
		}

		public bool? GetDefault()
		{
			return _default;
		}

		public void SetDefault(bool? value)
		{
			_default = value;
		}

		public string? GetCode()
		{
			return _code;
		}

		public void SetCode(string? value)
		{
			_code = value;
		}

		public string? GetSource()
		{
			return _source;
		}

		public void SetSource(string? value)
		{
			_source = value;
		}

		public int? GetNumber()
		{
			return _number;
		}

		public void SetNumber(int? value)
		{
			_number = value;
		}

		public IReadOnlyList<string>? Codes
		{
			get
			{
				return _codes;
			}
			set
			{
				_codes = value;
			}
		}

		public string? GetDesignation()
		{
			return _designation;
		}

		public void SetDesignation(string? value)
		{
			_designation = value;
		}

		public string? GetFingerprint()
		{
			return _fingerprint;
		}

		public void SetFingerprint(string? value)
		{
			_fingerprint = value;
		}

		public string? GetIdentifier()
		{
			return _identifier;
		}

		public void SetIdentifier(string? value)
		{
			_identifier = value;
		}

		public string? GetText()
		{
			return _text;
		}

		public void SetText(string? value)
		{
			_text = value;
		}

		/// <summary>
		/// Routes a part name to one setter. The bool and string casts throw if the field's runtime
		/// type differs, and a part name not listed here is ignored without error. The value part
		/// converts any numeric input to double and records whether it came from an integer type.
		/// </summary>
		public void ApplyField(string form, object value, bool numberIsNumber)
		{
			if (form == StringTable.ResourceString781())
			{
				SetValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
				SetValueIsInteger(numberIsNumber);
			}
			else if (form == StringTable.ResourceString794())
			{
				SetFlag((bool)value);
			}
			else if (form == StringTable.ResourceString782())
			{
				SetFilled((bool)value);
			}
			else if (form == StringTable.ResourceString783())
			{
				SetDefault((bool)value);
			}
			else if (form == StringTable.ResourceString786())
			{
				SetNumber(Convert.ToInt32(value, CultureInfo.InvariantCulture));
			}
			else if (form == StringTable.ResourceString92())
			{
				SetCode(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else if (form == StringTable.ResourceString788())
			{
				SetDesignation((string)value);
			}
			else if (form == StringTable.ResourceString787())
			{
				SetFingerprint((string)value);
			}
			else if (form == StringTable.ResourceString795())
			{
				SetIdentifier((string)value);
			}
			else if (form == StringTable.ResourceString780())
			{
				SetText((string)value);
			}
		}

		/// <summary>
		/// Copies the current values into a FieldParts; Codes is passed as the same list reference,
		/// not a copy.
		/// </summary>
		public FieldParts ToParts()
		{
			return new FieldParts
			{
				Value = GetValue(),
				ValueIsInteger = GetValueIsInteger(),
				Flag = GetFlag(),
				Filled = GetFilled(),
				Default = GetDefault(),
				Code = GetCode(),
				Source = GetSource(),
				Number = GetNumber(),
				Codes = Codes,
				Designation = GetDesignation(),
				Fingerprint = GetFingerprint(),
				Identifier = GetIdentifier(),
				Text = GetText()
			};
		}
	}
}
