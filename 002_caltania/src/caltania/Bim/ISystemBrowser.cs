using System;

namespace Caltania.Bim.Account;

/// <summary>
///   <para>用系统的默认浏览器打开一个地址。</para>
/// </summary>
public interface ISystemBrowser
{
	/// <summary>
	///   <para>打开地址。</para>
	/// </summary>
	/// <returns>成功时返回真。</returns>
	bool Open(Uri address);
}
