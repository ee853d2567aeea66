using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Caltania.Bim.Revit;

/// <summary>Pane 오픈 명령의 리본 활성화를 결정합니다.</summary>
public class AlwaysAvailable : IExternalCommandAvailability
{
    /// <summary>
    /// Returning true keeps the button enabled even with no document open.
    /// </summary>
    public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
    {
        return true;
    }
}
