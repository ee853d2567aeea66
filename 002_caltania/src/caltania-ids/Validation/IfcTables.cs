/*
 * Loads three lookup tables from embedded text resources on first use and answers class-name
 * queries against them. FindAlias maps a name to an alias code, GetDataType chains that code into
 * a second table, and IsSupportedEntity and GetSupportedEntities expose a set of entity names. All
 * three tables are read through ReadResourceLines, so they share its line format and its exception
 * on a missing resource.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Resources;

namespace App.Xml;

internal static class IfcTables
{
	/// <summary>
	/// Each table is built once, on first Value access; under Lazy's default mode a load exception
	/// is cached and rethrown on every later access.
	/// </summary>
	private static readonly Lazy<Dictionary<string, string>> byName = new(() => LoadAliases());

	private static readonly Lazy<Dictionary<string, string>> byCode = new(() => LoadDataTypes());

	private static readonly Lazy<HashSet<string>> unsupported = new(() => LoadSupportedEntities());

	public static string? FindAlias(string name)
	{
		string value;
		// The name is uppercased but the map compares ordinally, so only keys written in uppercase
		// in the resource can match.
		if (!byName.Value.TryGetValue(name.ToUpperInvariant(), out value))
		{
			return null;
		}
		return value;
	}

	public static string GetDataType(string className)
	{
		string? value = FindAlias(className);
		string value2;
		// A missing alias and an alias absent from the data-type table both yield the empty
		// string, not null.
		if (value == null || !byCode.Value.TryGetValue(value, out value2))
		{
			return string.Empty;
		}
		return value2;
	}

	public static bool IsSupportedEntity(string canonicalClass)
	{
		return unsupported.Value.Contains(canonicalClass);
	}

	public static IEnumerable<string> GetSupportedEntities()
	{
		return unsupported.Value;
	}

	private static List<string> ReadResourceLines(string resourceName)
	{
		Type type = typeof(IfcTables);
		Assembly assembly = type.Assembly;
		Stream? resource = assembly.GetManifestResourceStream(StringTable.rX() + resourceName);
		if (resource == null)
		{
			throw new InvalidOperationException(StringTable.rx() + resourceName + StringTable.mD());
		}
		using Stream stream = resource;
		using StreamReader streamReader = new StreamReader(stream, Encoding.UTF8);
		List<string> list = new List<string>();
		string text;
		while ((text = streamReader.ReadLine()) != null)
		{
			// Trimming comes before the check, so indented lines starting with '#' are dropped as
			// well.
			text = text.Trim();
			if (text.Length > 0 && text[0] != '#')
			{
				list.Add(text);
			}
		}
		return list;
	}

	private static Dictionary<string, string> LoadAliases()
	{
		Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.Ordinal);
		foreach (string line in ReadResourceLines(StringTable.aLL()))
		{
			// Two adjacent spaces produce an empty part and more than two parts, so such lines are
			// skipped; for a repeated key the later line wins.
			string[] parts = line.Split(new char[] { ' ' });
			if (parts.Length == 2)
			{
				map[parts[0]] = parts[1];
			}
		}
		return map;
	}

	private static Dictionary<string, string> LoadDataTypes()
	{
		Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.Ordinal);
		foreach (string line in ReadResourceLines(StringTable.aLl()))
		{
			string[] parts = line.Split(new char[] { ' ' });
			if (parts.Length == 2)
			{
				map[parts[0]] = parts[1];
			}
		}
		return map;
	}

	private static HashSet<string> LoadSupportedEntities()
	{
		return new HashSet<string>(ReadResourceLines(StringTable.aLM()), StringComparer.Ordinal);
	}
}
