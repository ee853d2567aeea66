/*
 * Indexes a model's elements by key and by class once, at construction, then answers lookups that
 * follow type links and relations between elements. The name helpers consult an element's type
 * object first and fall back to the element's own attributes. The container helpers walk relations
 * upward. Both dictionaries are filled only in the constructor, so the index reflects the element
 * list as it stood then.
 */
using System;
using System.Collections.Generic;
using Caltania.Bim.Ids.Checking;
using Caltania.Bim.Ids.V1;
using Resources;

namespace App.Xml;

internal sealed class ModelIndex
{
	private readonly ModelView modelView;
	private readonly string ifcSchema;
	private readonly bool isDefaultSchema;
	private readonly Dictionary<string, ElementView> byKey = new(StringComparer.Ordinal);
	private readonly Dictionary<string, List<ElementView>> byClass = new(StringComparer.Ordinal);

	private readonly UnitResolver units;

	public ModelIndex(ModelView model)
	{
		modelView = model;
		ifcSchema = model.IfcSchema;
		isDefaultSchema = string.Equals(model.IfcSchema, StringTable.Mx(), StringComparison.OrdinalIgnoreCase);
		units = new UnitResolver(model);
		foreach (ElementView e in model.Elements)
		{
			// When keys repeat, the first element keeps the key; later duplicates are reachable
			// only through the class index and Elements.
			if (!byKey.ContainsKey(e.Key))
			{
				byKey[e.Key] = e;
			}
			if (!byClass.TryGetValue(e.IfcClass, out var list))
			{
				byClass[e.IfcClass] = list = new List<ElementView>();
			}
			list.Add(e);
		}
	}

	public ModelView Model
	{
		get { return modelView; }
	}

	public string IfcSchema
	{
		get { return ifcSchema; }
	}

	public bool IsDefaultSchema
	{
		get { return isDefaultSchema; }
	}

	public UnitResolver Units
	{
		get { return units; }
	}

	public IReadOnlyList<ElementView> Elements
	{
		get { return Model.Elements; }
	}

	public IReadOnlyList<ElementView> GetElementsByClass(string ifcClass)
	{
		if (!byClass.TryGetValue(ifcClass, out var result))
		{
			// An unknown class gets a fresh empty list; a known class returns the index's own
			// list, in model order.
			return new List<ElementView>();
		}
		return result;
	}

	public ElementView? FindElement(string key)
	{
		ElementView e;
		// An empty key, such as an unset TypeKey, gives null without a lookup.
		if (key.Length <= 0 || !byKey.TryGetValue(key, out e))
		{
			return null;
		}
		return e;
	}

	public ElementView? ResolveTypeElement(ElementView element)
	{
		// A type object is its own type; an occurrence resolves through TypeKey and yields null if
		// that type is not indexed.
		if (!element.IsTypeObject)
		{
			return FindElement(element.TypeKey);
		}
		return element;
	}

	public ElementView? FindTypeElement(ElementView element)
	{
		if (!element.IsTypeObject)
		{
			return FindElement(element.TypeKey);
		}
		return null;
	}

	public ElementView? FindRelated(ElementView element, RelationKind kind)
	{
		foreach (RelationView item in element.Relations)
		{
			// Only the first relation of the requested kind counts: if its target is not indexed,
			// the result is null and later relations of that kind are not tried.
			if (item.Kind == kind)
			{
				return FindElement(item.TargetKey);
			}
		}
		return null;
	}

	public static string? GetAttributeText(ElementView element, string name)
	{
		foreach (AttributeView item in element.Attributes)
		{
			if (string.Equals(item.Name, name, StringComparison.Ordinal))
			{
				// The first attribute with a matching name decides, and a non-text value gives
				// null instead of searching further.
				return item.Value?.KindCase == ValueView.KindOneofCase.Text ? item.Value.Text : null;
			}
		}
		return null;
	}

	public static bool HasAttribute(ElementView element, string name)
	{
		foreach (AttributeView item in element.Attributes)
		{
			if (string.Equals(item.Name, name, StringComparison.Ordinal))
			{
				return true;
			}
		}
		return false;
	}

	public string? GetElementName(ElementView element)
	{
		ElementView? elementView = ResolveTypeElement(element);
		if (elementView != null)
		{
			string? text = GetAttributeText(elementView, StringTable.lZ());
			if (string.IsNullOrEmpty(text) || text == StringTable.rR())
			{
				// The first fallback attribute is preferred whenever it exists, even if its text
				// is null; the second is read only when the first is absent.
				text = (HasAttribute(elementView, StringTable.rV()) ? GetAttributeText(elementView, StringTable.rV()) : GetAttributeText(elementView, StringTable.rv()));
			}
			if (!string.IsNullOrEmpty(text) && text != StringTable.Mm())
			{
				return text;
			}
		}
		string? text2 = GetAttributeText(element, StringTable.lZ());
		if (string.IsNullOrEmpty(text2) || text2 == StringTable.rR())
		{
			return GetAttributeText(element, StringTable.rW());
		}
		return text2;
	}

	public bool HasNoName(ElementView element)
	{
		ElementView? elementView = ResolveTypeElement(element);
		if (elementView != null)
		{
			string? text = GetAttributeText(elementView, StringTable.lZ());
			if (text == StringTable.rR())
			{
				return true;
			}
			// This mirrors GetElementName: the element counts as unnamed when the type's name
			// equals the marker, or when it is empty while a fallback attribute supplies text.
			if (string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(string.IsNullOrEmpty(text) ? (HasAttribute(elementView, StringTable.rV()) ? GetAttributeText(elementView, StringTable.rV()) : GetAttributeText(elementView, StringTable.rv())) : text))
			{
				return true;
			}
			string? text2 = string.IsNullOrEmpty(text) ? (HasAttribute(elementView, StringTable.rV()) ? GetAttributeText(elementView, StringTable.rV()) : GetAttributeText(elementView, StringTable.rv())) : text;
			// A usable name on the type settles the element as named; otherwise the element's own
			// attributes decide below.
			if (!string.IsNullOrEmpty(text2) && text2 != StringTable.Mm())
			{
				return false;
			}
		}
		string? text3 = GetAttributeText(element, StringTable.lZ());
		if (text3 == StringTable.rR())
		{
			return true;
		}
		return string.IsNullOrEmpty(text3) && !string.IsNullOrEmpty(GetAttributeText(element, StringTable.rW()));
	}

	public ElementView? FindContainer(ElementView element)
	{
		return FindRelated(element, RelationKind.ContainedIn) ?? FindRelated(element, RelationKind.Aggregates) ?? FindRelated(element, RelationKind.Nests) ?? FindRelated(element, RelationKind.Fills) ?? FindRelated(element, RelationKind.Voids) ?? FindRelated(element, RelationKind.Adheres);
	}

	public ElementView? FindNearestContainer(ElementView element)
	{
		ElementView? cur = element;
		// The 64-step cap ends the walk on cyclic or very deep chains. At each step a direct
		// ContainedIn target wins before the walk climbs to the container chosen by
		// FindContainer's priority order.
		for (int depth = 0; cur != null && depth < 64; cur = FindContainer(cur), depth++)
		{
			ElementView? elementView = FindRelated(cur, RelationKind.ContainedIn);
			if (elementView != null)
			{
				return elementView;
			}
		}
		return null;
	}
}
