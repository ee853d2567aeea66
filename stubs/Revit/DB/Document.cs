// Revit's plain stand-in, not Revit: only what the add-in calls. A document is read from a model file (README.md,
// "Revit stand-in"): <model title=".."> with <units>, <category>, <warning> and <element> entries.
using System.Globalization;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB;

public class Document
{
    private readonly XElement model;
    private readonly Dictionary<long, Element> byId = new();
    private readonly Dictionary<BuiltInCategory, Category> categories = new();

    internal Document(Application application, string path)
    {
        Application = application;
        model = XDocument.Load(path).Root!;
        Title = model.Attribute("title")?.Value ?? System.IO.Path.GetFileNameWithoutExtension(path);
        Episode = model.Attribute("episode")?.Value ?? EpisodeOf(Title);
        IsFamilyDocument = model.Attribute("family") is { } family && bool.Parse(family.Value);
        foreach (XElement data in model.Elements("element"))
        {
            string kind = data.Attribute("class")?.Value ?? nameof(Element);
            Type type = typeof(Element).Assembly.GetTypes().SingleOrDefault(t => t.Name == kind && typeof(Element).IsAssignableFrom(t))
                ?? throw new InvalidDataException("Unknown element class in the model file: " + kind);
            var element = (Element)Activator.CreateInstance(type);
            element.Doc = this;
            element.Data = data;
            byId.Add(element.Id.Value, element);
            foreach (XElement named in data.Elements("param").Where(p => p.Attribute("bip") is not null && p.Attribute("name") is not null))
            {
                lock (LabelUtils.Labels)
                {
                    LabelUtils.Labels[(BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), named.Attribute("bip")!.Value)] = named.Attribute("name")!.Value;
                }
            }
        }
    }

    public Application Application { get; }

    public string Title { get; }

    public bool IsFamilyDocument { get; }

    /// <summary>Host side (not Revit): set by <see cref="NotifyChanged"/>.</summary>
    public bool IsModified { get; private set; }

    public ProjectInfo? ProjectInformation => Elements.OfType<ProjectInfo>().FirstOrDefault();

    internal string Episode { get; }

    internal IEnumerable<Element> Elements => byId.Values;

    public Element? GetElement(ElementId id) => id is not null && byId.TryGetValue(id.Value, out var element) ? element : null;

    public Element? GetElement(string uniqueId) => Elements.FirstOrDefault(e => e.UniqueId == uniqueId);

    public Units GetUnits() => new(model.Element("units")?.Elements("format")
        .ToDictionary(f => ForgeTypeId.Spec(f.Attribute("spec")!.Value), f => new FormatOptions(ForgeTypeId.Unit(f.Attribute("unit")!.Value)))
        ?? new Dictionary<ForgeTypeId, FormatOptions>());

    public IList<FailureMessage> GetWarnings() => model.Elements("warning").Select(w => new FailureMessage(w)).ToList();

    /// <summary>Closes the document: DocumentClosing is raised and the document is no longer active.</summary>
    public bool Close(bool saveModified)
    {
        Application.Close(this);
        return true;
    }

    /// <summary>Host side (not Revit): the model was changed; marks it modified and raises DocumentChanged.</summary>
    public void NotifyChanged()
    {
        IsModified = true;
        Application.Changed(this);
    }

    /// <summary>A category given by name (OST_Walls) or number, as the model file's &lt;category&gt; entries describe it.</summary>
    internal Category Category(string id)
    {
        var value = (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), id);
        if (!categories.TryGetValue(value, out var category))
        {
            XElement? data = model.Elements("category").FirstOrDefault(c => (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), c.Attribute("id")!.Value) == value);
            category = new Category(new ElementId(value), data?.Attribute("name")?.Value ?? value.ToString().Replace("OST_", string.Empty),
                data?.Attribute("type") is { } type ? (CategoryType)Enum.Parse(typeof(CategoryType), type.Value) : CategoryType.Model,
                data?.Attribute("parent") is { } parent ? Category(parent.Value) : null);
            categories[value] = category;
        }
        return category;
    }

    private static string EpisodeOf(string title)
    {
        using var md5 = System.Security.Cryptography.MD5.Create();
        return new Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(title))).ToString();
    }
}

public class FailureMessage
{
    private readonly XElement data;

    internal FailureMessage(XElement data) { this.data = data; }

    public FailureSeverity GetSeverity() =>
        data.Attribute("severity") is { } severity ? (FailureSeverity)Enum.Parse(typeof(FailureSeverity), severity.Value) : FailureSeverity.Warning;

    public FailureDefinitionId? GetFailureDefinitionId() =>
        data.Attribute("definition") is { } id ? new FailureDefinitionId(Guid.Parse(id.Value)) : null;

    public ICollection<ElementId> GetFailingElements() =>
        (data.Attribute("elements")?.Value ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(id => new ElementId(long.Parse(id, CultureInfo.InvariantCulture))).ToList();
}

public class FailureDefinitionId
{
    public FailureDefinitionId(Guid guid) { Guid = guid; }

    public Guid Guid { get; }
}
