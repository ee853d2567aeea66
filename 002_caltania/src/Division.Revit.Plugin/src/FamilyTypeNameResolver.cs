/*
 * Maps a type id string to a family display name for a given version number. It keeps the text
 * after the last colon and before the first hyphen; for example "x:y-z" becomes "y". For versions
 * 2 and 3 that text must start with a version prefix, which is then removed. The rest is
 * lowercased and matched against fixed keys. Every version except 1 adds its number as a suffix.
 * Unknown keys and a missing prefix both return the same fallback string.
 */
#nullable enable
using System;
using System.Globalization;
using Resources;

namespace Annotations;

internal static class FamilyTypeNameResolver
{
	public static string ResolveFamilyName(string? typeId, int version)
	{
		if (string.IsNullOrEmpty(typeId))
		{
			// A null or empty id returns an empty string, not the fallback.
			return string.Empty;
		}
		string value = typeId!;
		int num = value.LastIndexOf(':');
		if (num >= 0)
		{
			value = value.Substring(num + 1);
		}
		int num2 = value.IndexOf('-');
		if (num2 >= 0)
		{
			value = value.Substring(0, num2);
		}
		string prefix = version switch
		{
			2 => StringTable.ResourceString43(),
			3 => StringTable.ResourceString44(),
			_ => string.Empty,
		};
		if (prefix.Length > 0)
		{
			// The prefix check ignores case.
			if (!value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
			{
				return StringTable.ResourceString45();
			}
			value = value.Substring(prefix.Length);
		}
		// Version 1 gets no suffix, so version 3 gives the family name followed by "3". Versions
		// other than 1, 2 and 3 have no prefix check but still get their number appended.
		string suffix = ((version == 1) ? string.Empty : version.ToString(CultureInfo.InvariantCulture));
		// Matching uses ordinal equality against the lowercased value.
		string key = value.ToLowerInvariant();
		string? familyName;
		if (key == StringTable.ResourceString46())
		{
			familyName = StringTable.ResourceString53();
		}
		else if (key == StringTable.ResourceString47())
		{
			familyName = StringTable.ResourceString54();
		}
		else if (key == StringTable.ResourceString48())
		{
			familyName = StringTable.ResourceString55();
		}
		else if (key == StringTable.ResourceString49())
		{
			familyName = StringTable.ResourceString57();
		}
		else if (key == StringTable.ResourceString50() || key == StringTable.ResourceString51())
		{
			familyName = StringTable.ResourceString56();
		}
		else if (key == StringTable.ResourceString52())
		{
			familyName = StringTable.ResourceString57();
		}
		else
		{
			familyName = null;
		}
		if (familyName != null)
		{
			return familyName + suffix;
		}
		return StringTable.ResourceString45();
	}
}
