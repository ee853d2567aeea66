namespace Caltania.Auth;

using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Caltania.Foundation;

/// <summary>
/// The redirect target of a browser sign-in: a listener on 127.0.0.1 at a free port, which answers the
/// browser with a closing page and hands on the code once, if the state is the one that was sent.
/// </summary>
public sealed class LoopbackCallbackListener : IDisposable
{
	HttpListener listener;
	string doneHtml;

	LoopbackCallbackListener(HttpListener listener, Uri redirectAddress, string doneHtml)
	{
		this.listener = listener;
		this.doneHtml = doneHtml;
		RedirectAddress = redirectAddress;
	}

	public Uri RedirectAddress { get; }

	public static Result<LoopbackCallbackListener> Start(string doneHtml)
	{
		try
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();

			var address = new Uri("http://127.0.0.1:" + port + "/");
			var listener = new HttpListener();
			listener.Prefixes.Add(address.AbsoluteUri);
			listener.Start();
			return Result.Ok(new LoopbackCallbackListener(listener, address, doneHtml));
		}
		catch (Exception caught) when (caught is HttpListenerException or SocketException)
		{
			return Result.Fail<LoopbackCallbackListener>(SignInKeys.Unreachable, caught.GetType().Name);
		}
	}

	/// <summary>Waits for the redirect that carries <paramref name="state"/>; other requests are answered 404.</summary>
	public async Task<Result<SignInAnswer>> WaitAsync(string state, TimeSpan timeout, CancellationToken cancellation)
	{
		using var timer = CancellationTokenSource.CreateLinkedTokenSource(cancellation);
		timer.CancelAfter(timeout);
		using (timer.Token.Register(Dispose))
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync().ConfigureAwait(false);
				}
				catch (Exception caught) when (caught is HttpListenerException or ObjectDisposedException or InvalidOperationException)
				{
					return Result.Fail<SignInAnswer>(SignInKeys.Cancelled, null);
				}

				var query = context.Request.QueryString;
				string? code = query["code"], given = query["state"], error = query["error"];
				if (code is null && error is null)
				{
					Reply(context, 404, "");
					continue;
				}
				if (given != state)
				{
					Reply(context, 400, "");
					return Result.Fail<SignInAnswer>(SignInKeys.StateMismatch, null);
				}
				Reply(context, 200, doneHtml);
				return error is null
					? Result.Ok(new SignInAnswer(code!))
					: Result.Fail<SignInAnswer>(SignInKeys.Cancelled, error);
			}
		}
	}

	static void Reply(HttpListenerContext context, int status, string html)
	{
		byte[] body = Encoding.UTF8.GetBytes(html);
		context.Response.StatusCode = status;
		context.Response.ContentType = "text/html; charset=utf-8";
		context.Response.ContentLength64 = body.Length;
		context.Response.OutputStream.Write(body, 0, body.Length);
		context.Response.Close();
	}

	public void Dispose()
	{
		if (listener.IsListening)
			listener.Close();
	}
}
