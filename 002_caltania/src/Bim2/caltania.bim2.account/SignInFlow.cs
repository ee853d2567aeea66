/*
 * Signs the user in through the system browser with a PKCE authorization-code exchange, then
 * stores the returned key. SignInAsync starts a loopback listener and builds the request against
 * its redirect address. It then waits for the browser to deliver a code, and ExchangeAsync posts
 * that code to the token endpoint and decodes a TokenResponse. Each step returns a Result, and the
 * first failure ends the flow.
 */
namespace Caltania.Bim.Account;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Caltania.Auth;
using Caltania.Bim.Addin.V1;
using Caltania.Bim.Contracts;
using Caltania.Foundation;
using Caltania.Platform;
using Caltania.Upload;
using Google.Protobuf;

/// <summary>One arrow out, one answer back: PKCE authorization code, then the key.</summary>
public sealed class SignInFlow
{
	/// <summary>How long the browser gets.</summary>
	public static readonly TimeSpan WaitForBrowser = TimeSpan.FromMinutes(5);

	PlatformProfile platform;
	SignInEndpoints endpoints;
	SendRequest send;
	ISystemBrowser browser;
	IKeyStore keys;
	Func<string> deviceLabel;
	Func<string> doneHtml;

	/// <summary>
	/// Detail reported with Unreachable when the reply names a message other than TokenResponse.
	/// </summary>
	const string TokenMalformed = "auth/token-malformed";

	public SignInFlow(PlatformProfile platform, SignInEndpoints endpoints, SendRequest send, ISystemBrowser browser, IKeyStore keys,
		Func<string> deviceLabel, Func<string> doneHtml)
	{
		this.platform = platform;
		this.endpoints = endpoints;
		this.send = send;
		this.browser = browser;
		this.keys = keys;
		this.deviceLabel = deviceLabel;
		this.doneHtml = doneHtml;
	}

	public bool IsSignedIn => !String.IsNullOrEmpty(keys.Load());

	public async Task<Result<bool>> SignInAsync(CancellationToken cancellation)
	{
		Result<LoopbackCallbackListener> started = LoopbackCallbackListener.Start(doneHtml());
		if (!started.TryGetValue(out LoopbackCallbackListener listener, out Failure failure))
			return Result.Fail<bool>(failure);

		using (listener)
		{
			Result<SignInRequest> request = SignInRequest.Create(endpoints.Authorize, platform, "addin", listener.RedirectAddress);
			if (!request.TryGetValue(out SignInRequest sign, out failure))
				return Result.Fail<bool>(failure);

			// The wait is started before the browser opens and matches only an answer carrying
			// this request's state, for at most five minutes.
			Task<Result<SignInAnswer>> heard = listener.WaitAsync(sign.State, WaitForBrowser, cancellation);
			// When the browser cannot open, the listener is disposed and the pending wait is
			// awaited; its result is discarded in favour of Cancelled.
			if (!browser.Open(sign.BrowserAddress))
			{
				listener.Dispose();
				await heard.ConfigureAwait(false);
				return Result.Fail<bool>(SignInKeys.Cancelled);
			}

			if (!(await heard.ConfigureAwait(false)).TryGetValue(out SignInAnswer answer, out failure))
				return Result.Fail<bool>(failure);

			Result<string> key = await ExchangeAsync(answer.Code, sign, cancellation).ConfigureAwait(false);
			if (!key.TryGetValue(out string found, out failure))
				return Result.Fail<bool>(failure);

			// A failed save therefore fails the whole sign-in.
			return keys.Save(found);
		}
	}

	async Task<Result<string>> ExchangeAsync(string code, SignInRequest request, CancellationToken cancellation)
	{
		// The form carries the PKCE verifier, which the token endpoint checks against the
		// challenge sent in the browser address.
		Result<HttpResponseMessage> sent = await send(() => new HttpRequestMessage(HttpMethod.Post, endpoints.Token)
		{
			Content = new StringContent(
				Form(new Dictionary<string, string>
				{
					["grant_type"] = "authorization_code",
					["code"] = code,
					["code_verifier"] = request.Pkce.Verifier,
					["client_id"] = SignInEndpoints.ClientId,
					["redirect_uri"] = request.RedirectAddress.AbsoluteUri,
					["device_label"] = deviceLabel(),
				}),
				Encoding.UTF8,
				"application/x-www-form-urlencoded"),
			Headers = { Accept = { new MediaTypeWithQualityHeaderValue(ContractCodec.MediaType) } }
		}, cancellation).ConfigureAwait(false);

		if (!sent.TryGetValue(out HttpResponseMessage reply, out Failure failure))
			return Result.Fail<string>(failure);

		using (reply)
		{
			// For example, a 401 reply fails as Unreachable with detail "401".
			if (!reply.IsSuccessStatusCode)
				return Result.Fail<string>(SignInKeys.Unreachable, ((int)reply.StatusCode).ToString(CultureInfo.InvariantCulture));

			// What the header cannot settle, the body shape can.
			if (ContractCodec.NamesAnotherMessage(reply.Content, TokenResponse.Descriptor))
				return Result.Fail<string>(SignInKeys.Unreachable, TokenMalformed);

			// The body is read under the small limit, decoded and reduced to its Key, and any
			// failure comes back as Unreachable.
			Result<byte[]> body = await ContractCodec.ReadBodyAsync(reply.Content, ReadLimits.Small.MaxBytes, SignInKeys.Unreachable, cancellation).ConfigureAwait(false);
			return body.Bind(static (bytes) => ContractCodec.FromBinary<TokenResponse>(bytes, ReadLimits.Small, SignInKeys.Unreachable)).Map(static (token) => token.Key);
		}
	}

	/// <summary>
	/// Percent-escapes each key and value and joins the pairs with &amp;, so device_label "My PC"
	/// becomes device_label=My%20PC.
	/// </summary>
	static string Form(IReadOnlyDictionary<string, string> fields)
	{
		var parts = new List<string>();
		foreach (var field in fields)
			parts.Add(Uri.EscapeDataString(field.Key) + "=" + Uri.EscapeDataString(field.Value));
		return String.Join("&", parts);
	}
}
