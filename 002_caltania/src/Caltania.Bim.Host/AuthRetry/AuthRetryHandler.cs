/*
 * Builds each request through a factory that attaches the key store's current token as a bearer
 * header, then hands that factory to the supplied send delegate. A successful 401 response is
 * turned into a session-expired failure after the stored key is cleared. No second attempt is made
 * here.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Caltania.Bim.Account;
using Caltania.Foundation;

namespace AuthRetry
{
    internal static class AuthRetryHandler
    {
        public const string ExpiredAuthPath = "auth/expired";

        public static async Task<Result<HttpResponseMessage>> SendWithAuthRetry(
            Func<Func<HttpRequestMessage>, CancellationToken, Task<Result<HttpResponseMessage>>> send,
            IKeyStore keyStore,
            Func<HttpRequestMessage> requestFactory,
            CancellationToken cancellationToken)
        {
            var result = await send(() =>
            {
                var request = requestFactory();
                // This runs every time the send delegate invokes the factory, so any rebuilt
                // request reads the key again. A null key becomes an empty bearer value.
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", keyStore.Load() ?? string.Empty);
                return request;
            }, cancellationToken).ConfigureAwait(false);
            // Only a successful result with status 401 is rewritten. Failed results and other
            // statuses are returned unchanged.
            if (result.TryGetValue(out var response, out _) && response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                // The caller never sees this response, so it is disposed here.
                response.Dispose();
                keyStore.Forget();
                return Result.Fail<HttpResponseMessage>(Strings.IdsCaltaniaGateway_SessionExpiredMessage, null);
            }
            return result;
        }
    }
}
