using System;

namespace Caltania.Bim.Findings;

/// <summary>
///   <para>报告"在模型里看"的结果。</para>
/// </summary>
public interface IModelNavigationReport
{
	/// <summary>
	///   <para>在模型里看的结果出来时引发。</para>
	/// </summary>
	event Action<NavigationResult>? Shown;
}
