/*
 * Immutable InventoryContext that copies a source context through the base constructor. It adds
 * the Revit Document and Application, exposed only through getters, so inventory code can reach
 * the current model.
 */
using Caltania.Bim.Host.Inventory;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace Navigation;

/// <summary>전역 재고를 Revit의 현재 문서·애플리케이션으로 보강하는 Provider별 불변 문맥입니다.</summary>
internal sealed class ProjectContext : InventoryContext
{
    private readonly Document document;

    private readonly Application application;

    public ProjectContext(Document document, Application application, InventoryContext source)
        : base(source)
    {
        this.document = document;
        this.application = application;
    }

    public Document Document
    {
        get
        {
            return document;
        }
    }

    public Application Application
    {
        get
        {
            return application;
        }
    }
}
