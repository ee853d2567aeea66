using System;
using System.Net.Http;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using Caltania.Diagnostics;
using Caltania.Foundation;

namespace Caltania.Security;

/// <summary>
/// The one way out to a server: each request is checked against the address policy before it is
/// sent, goes through the <see cref="SecureHandler"/> transport, and a response that announces more
/// than the limit is refused before its body is read. Failures come back as codes, never as exceptions.
/// </summary>
public sealed class SecureHttpClient
{
    public const string AddressRefusedCode = "net/address-refused";
    public const string UnreachableCode = "net/unreachable";
    public const string TimeoutCode = "net/timeout";
    public const string TooLargeCode = "net/too-large";

    private readonly HttpClient client;
    private readonly Func<Uri, bool> addressAllowed;
    private readonly Log log;
    private readonly long maxResponseBytes;

    public SecureHttpClient(HttpMessageHandler transport, Func<Uri, bool> addressAllowed, Log log, TimeSpan? timeout, long maxResponseBytes)
    {
        client = new HttpClient(transport) { Timeout = timeout ?? TimeSpan.FromSeconds(100) };
        this.addressAllowed = addressAllowed;
        this.log = log;
        this.maxResponseBytes = maxResponseBytes;
    }

    public async Task<Result<HttpResponseMessage>> SendAsync(Func<HttpRequestMessage> build, CancellationToken cancellation)
    {
        HttpRequestMessage request = build();
        Uri? address = request.RequestUri;
        if (address is null || !address.IsAbsoluteUri || !addressAllowed(address))
        {
            request.Dispose();
            log.Warn(SecurityEvents.AddressRefused, "A request to an address outside the policy was refused.",
                ("Host", address is { IsAbsoluteUri: true } ? address.IdnHost : null));
            return Result.Fail<HttpResponseMessage>(AddressRefusedCode, address?.IsAbsoluteUri == true ? address.IdnHost : null);
        }

        HttpResponseMessage response;
        try
        {
            response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellation).ConfigureAwait(false);
        }
        catch (HttpRequestException caught) when (caught.GetBaseException() is AuthenticationException)
        {
            return Result.Fail<HttpResponseMessage>(SecureHandler.InterceptedCode, address.IdnHost);
        }
        catch (HttpRequestException caught)
        {
            return Result.Fail<HttpResponseMessage>(UnreachableCode, caught.GetBaseException().GetType().Name);
        }
        catch (TaskCanceledException) when (!cancellation.IsCancellationRequested)
        {
            return Result.Fail<HttpResponseMessage>(TimeoutCode, address.IdnHost);
        }
        finally
        {
            request.Dispose();
        }

        if (response.Content?.Headers.ContentLength > maxResponseBytes)
        {
            response.Dispose();
            return Result.Fail<HttpResponseMessage>(TooLargeCode, null);
        }
        return Result.Ok(response);
    }
}
