using Caltania.Foundation;

namespace Caltania.Bim.Account;

/// <summary>
///   <para>把账号密钥存到本机的地方。</para>
/// </summary>
public interface IKeyStore
{
	/// <summary>
	///   <para>取回已存的密钥。没有时是空。</para>
	/// </summary>
	string? Load();

	/// <summary>
	///   <para>存下密钥。</para>
	/// </summary>
	/// <returns>成功时返回真。</returns>
	Result<bool> Save(string key);

	/// <summary>
	///   <para>删掉已存的密钥。</para>
	/// </summary>
	void Forget();
}
