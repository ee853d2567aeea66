using Caltania.Bim.Inventory.V2;

namespace Caltania.Bim.Host.Inventory;

/// <summary>
///   <para>从某个 CAD 宿主读出现场数据的统一入口。</para>
/// </summary>
/// <typeparam name="TContext">
/// <para>这个宿主自己的上下文类型。</para>
/// </typeparam>
public interface IInventorySource<TContext> where TContext : InventoryContext
{
	/// <summary>
	///   <para>项目带着的编号。</para>
	/// </summary>
	/// <remarks>
	///   <para>读不到是空。</para>
	/// </remarks>
	string? ProjectUniqueId { get; }

	/// <summary>
	///   <para>项目是否被改过。</para>
	/// </summary>
	bool IsModified { get; }

	/// <summary>
	///   <para>把中立的读取上下文变成这个宿主要的那种。</para>
	/// </summary>
	TContext CreateContext(InventoryContext neutral);

	/// <summary>
	///   <para>读出这个宿主自己带着的资料。</para>
	/// </summary>
	HostInfo DescribeHost(TContext context);

	/// <summary>
	///   <para>各段现场数据的收集器。</para>
	/// </summary>
	ISectionCollector<TContext, ProjectInfoSection> ProjectInfo { get; }
	/// <summary>
	/// ISectionCollector takes TContext as an in parameter, so a collector written for
	/// InventoryContext itself can be returned here for any host's TContext.
	/// </summary>
	ISectionCollector<TContext, ElementsSection> Elements { get; }
	ISectionCollector<TContext, SchedulesSection> Schedules { get; }
	ISectionCollector<TContext, SheetsAndAnnotationsSection> SheetsAndAnnotations { get; }
}
