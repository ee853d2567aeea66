namespace Caltania.Bim.Consent;

/// <summary>
///   <para>本机对把项目数据送到远端的许可。</para>
/// </summary>
public interface IConsent
{
	/// <summary>
	///   <para>以前取得的许可还有没有效。</para>
	/// </summary>
	bool IsGiven { get; }

	/// <summary>
	///   <para>取得许可。</para>
	/// </summary>
	bool Give();

	/// <summary>
	///   <para>撤销许可。</para>
	/// </summary>
	bool Withdraw();
}
