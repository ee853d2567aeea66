using System;

namespace Caltania.Bim.Findings;

/// <summary>
///   <para>打开一个地址。</para>
/// </summary>
public interface IWebLauncher
{
	/// <summary>
	///   <para>打开地址。</para>
	/// </summary>
	void Open(Uri address);
}
