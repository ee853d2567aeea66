using System.Threading;
using System.Threading.Tasks;
using Caltania.Foundation;
using Caltania.Rules.V1;

namespace Caltania.Bim.Host.Norms;

/// <summary>
///   <para>规则包的取得。由能询问服务器的宿主给出。</para>
/// </summary>
public interface IRulePackServer
{
	/// <summary>
	///   <para>这次启动能不能询问服务器。</para>
	/// </summary>
	bool CanAsk { get; }

	/// <summary>
	///   <para>问服务器要一份规则包。</para>
	/// </summary>
	/// <param name="market">地域编码。</param>
	/// <param name="haveVersion">已有的一份的版本号。</param>
	/// <returns>返回的那份，可能为空。</returns>
	Task<Result<SignedRulePack?>> RequestAsync(string market, string haveVersion, CancellationToken cancellation);
}
