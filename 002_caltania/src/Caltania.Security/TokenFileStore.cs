using Caltania.Bim.Account;
using Caltania.Diagnostics;
using Caltania.Foundation;

namespace Caltania.Security;

/// <summary>
/// The account key kept on this machine: a <see cref="SecretStore"/> in its own folder under
/// <c>folder</c>, named for the product, and sealed to the current user.
/// </summary>
public sealed class TokenFileStore : IKeyStore
{
    private readonly SecretStore store;

    public TokenFileStore(string folder, string name, Log securityLog) =>
        store = new SecretStore(System.IO.Path.Combine(folder, name), name, securityLog);

    public string? Load() => store.Load();

    public Result<bool> Save(string key) => store.Save(key);

    public void Forget() => store.Erase();
}
