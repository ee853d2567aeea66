using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Caltania.Foundation;

namespace Caltania.Upload;

/// <summary>
/// Sends one request and answers the response, or why there is none. The request is built by the
/// factory on every attempt, because a sent HttpRequestMessage cannot be sent again.
/// </summary>
public delegate Task<Result<HttpResponseMessage>> SendRequest(Func<HttpRequestMessage> build, CancellationToken cancellation);
