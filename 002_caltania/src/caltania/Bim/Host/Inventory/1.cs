using Caltania.Bim.Inventory.V2;

namespace Caltania.Bim.Host.Inventory;

/// <summary>
///   <para>读出现场数据的一段。</para>
/// </summary>
public interface ISectionCollector<in TContext, TSection>
	where TContext : InventoryContext
	where TSection : IInventorySection
{
	/// <summary>
	///   <para>本段的名字。</para>
	/// </summary>
	string Section { get; }

	/// <summary>
	///   <para>读出这一段。</para>
	/// </summary>
	Collected<TSection> Collect(TContext context);
}
