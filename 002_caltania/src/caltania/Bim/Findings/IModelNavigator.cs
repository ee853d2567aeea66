using System.Collections.Generic;
using Caltania.Bim.Findings.V2;

namespace Caltania.Bim.Findings;

/// <summary>
///   <para>报告区选中了一条发现。把这次在模型里看委托给模型端。</para>
/// </summary>
public interface IModelNavigator
{
	/// <summary>
	///   <para>在模型里看这些引用。</para>
	/// </summary>
	void Show(IReadOnlyList<ElementReference> elements);
}
