// Revit's plain stand-in, not Revit: only what the add-in calls. Attributes read: viewType, template, level (GenLevel),
// perspective, printable; a schedule's <row><cell>..</cell></row> body, titleblockRevision, internalKeynote; a
// sheet's number and placeholder; a viewport's sheet and viewOf; a text note's text and view.
using System.Xml.Linq;

namespace Autodesk.Revit.DB;

public class View : Element
{
    public ViewType ViewType => Attr("viewType") is { } type ? (ViewType)Enum.Parse(typeof(ViewType), type) : DefaultViewType;

    public bool IsTemplate => Flag("template");

    public Level? GenLevel => Doc.GetElement(LevelId) as Level;

    internal virtual ViewType DefaultViewType => ViewType.Undefined;
}

public class View3D : View
{
    public bool IsPerspective => Flag("perspective");

    public bool CanBePrinted => Attr("printable") is not { } printable || bool.Parse(printable);

    internal override ViewType DefaultViewType => ViewType.ThreeD;
}

public class ViewPlan : View
{
    internal override ViewType DefaultViewType => ViewType.FloorPlan;
}

public class ViewSchedule : View
{
    public bool IsTitleblockRevisionSchedule => Flag("titleblockRevision");

    public bool IsInternalKeynoteSchedule => Flag("internalKeynote");

    internal override ViewType DefaultViewType => ViewType.Schedule;

    public TableData GetTableData() => new(Rows);

    public string GetCellText(SectionType sectionType, int row, int column) =>
        row < Rows.Count && column < Rows[row].Count ? Rows[row][column] : string.Empty;

    private List<List<string>> Rows => Data.Elements("row").Select(r => r.Elements("cell").Select(c => c.Value).ToList()).ToList();
}

public class TableData
{
    private readonly List<List<string>> rows;

    internal TableData(List<List<string>> rows) { this.rows = rows; }

    public TableSectionData GetSectionData(SectionType sectionType) => new(rows.Count, rows.Count == 0 ? 0 : rows.Max(r => r.Count));
}

public class TableSectionData
{
    internal TableSectionData(int rows, int columns)
    {
        NumberOfRows = rows;
        NumberOfColumns = columns;
    }

    public int NumberOfRows { get; }

    public int NumberOfColumns { get; }
}

public class ViewSheet : View
{
    public string SheetNumber => Attr("number") ?? string.Empty;

    public bool IsPlaceholder => Flag("placeholder");

    internal override ViewType DefaultViewType => ViewType.DrawingSheet;

    public ISet<ElementId> GetAllViewports() => new HashSet<ElementId>(Referencing("sheet").OfType<Viewport>().Select(v => v.Id));
}

public class Viewport : Element
{
    public ElementId ViewId => Ref("viewOf");
}

public class TextNote : Element
{
    public string Text => Attr("text") ?? string.Empty;
}

public class Dimension : Element { }

public class Revision : Element
{
    public static IList<ElementId> GetAllRevisionIds(Document document) =>
        new FilteredElementCollector(document).OfClass(typeof(Revision)).Select(r => r.Id).ToList();
}
