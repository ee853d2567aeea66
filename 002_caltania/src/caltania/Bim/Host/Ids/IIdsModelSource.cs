using System;

namespace Caltania.Bim.Host.Ids;

/// <summary>
///   <para>要一份载入时的模型数据。</para>
/// </summary>
public interface IIdsModelSource
{
	/// <summary>
	///   <para>要一份财产读取，完成后把它交给回调。</para>
	/// </summary>
	/// <param name="properties">
	///   <para>挑出要读的财产，可为空。第一个参数为财产集名。为假的不取。</para>
	/// </param>
	/// <param name="onDone">
	///   <para>完成后调用。</para>
	/// </param>
	void Request(Func<string, string, bool>? properties, Action<IdsModelRead> onDone);
}
