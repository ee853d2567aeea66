// Revit's plain stand-in, not Revit: only what the add-in calls.
using System.Collections;

namespace Autodesk.Revit.DB;

public class FilteredElementCollector : IEnumerable<Element>
{
    private IEnumerable<Element> elements;

    /// <summary>
    /// With no filter applied, enumerating yields every element here. Revit throws when no filter
    /// has been applied.
    /// </summary>
    public FilteredElementCollector(Document document) { elements = document.Elements; }

    public FilteredElementCollector OfClass(Type type) => WherePasses(new ElementClassFilter(type));

    public FilteredElementCollector OfCategory(BuiltInCategory category) => WherePasses(new ElementMulticategoryFilter(new[] { category }));

    public FilteredElementCollector WhereElementIsNotElementType()
    {
        elements = elements.Where(e => e is not ElementType);
        return this;
    }

    public FilteredElementCollector WherePasses(ElementFilter filter)
    {
        elements = elements.Where(filter.Passes).ToList();
        return this;
    }

    public int GetElementCount() => elements.Count();

    public IEnumerator<Element> GetEnumerator() => elements.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public abstract class ElementFilter
{
    internal abstract bool Passes(Element element);
}

public class ElementClassFilter : ElementFilter
{
    private readonly Type type;

    public ElementClassFilter(Type type) { this.type = type; }

    internal override bool Passes(Element element) => type.IsInstanceOfType(element);
}

public class ElementMulticategoryFilter : ElementFilter
{
    private readonly HashSet<long> categories;

    public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories) { this.categories = new HashSet<long>(categories.Select(c => (long)c)); }

    internal override bool Passes(Element element) => element.Category is { } category && categories.Contains(category.Id.Value);
}

public class ElementOwnerViewFilter : ElementFilter
{
    private readonly ElementId viewId;

    public ElementOwnerViewFilter(ElementId viewId) { this.viewId = viewId; }

    internal override bool Passes(Element element) => element.OwnerViewId == viewId;
}
