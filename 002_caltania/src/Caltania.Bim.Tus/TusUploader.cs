using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Caltania.Diagnostics;
using Caltania.Foundation;

namespace Caltania.Upload;

/// <summary>
/// A small tus 1.0.0 client. Creation posts the length, and a HEAD answers <c>Upload-Offset</c>
/// with the bytes that survived; every chunk goes with its remembered offset, so an interruption
/// costs only the chunk that was in flight. The address comes out of the first answer and is
/// remembered, because a retried POST would create a second, empty upload.
/// </summary>
public sealed class TusUploader
{
    private SendRequest send;
    private int chunkSize;

    public const int DefaultChunkSize = 4 * 1024 * 1024;
    public const string Version = "1.0.0";

    /// <summary>
    /// The event code for refusing a Location that does not share the collection's origin.
    /// </summary>
    public const string ForeignLocationCode = "upload/foreign-location";

    private readonly Log securityLog;

    public TusUploader(SendRequest send, int chunkSize = DefaultChunkSize, Log? securityLog = null)
    {
        this.send = send;
        this.chunkSize = chunkSize;
        this.securityLog = securityLog ?? Log.Null;
    }

    /// <summary>
    /// Uploads the stream to the collection's endpoint. A ticket from a previous run is used only
    /// when its length matches the stream and its Location shares this collection's scheme, host
    /// and port: otherwise the token, or the previous project's place, would follow the upload to
    /// an address the user never typed.
    /// </summary>
    /// <param name="onTicket">
    /// Called with the ticket before any bytes are sent, so the caller can store it. An upload that
    /// started from nothing never stored one, and so could not ask again after a crash.
    /// </param>
    public async Task<Result<UploadTicket>> UploadAsync(
        Uri collection,
        Stream content,
        IReadOnlyDictionary<string, string> metadata,
        UploadTicket? resume,
        Action<UploadTicket> onTicket,
        IProgress<long>? progress,
        CancellationToken cancellation)
    {
        // Seeking is required because each chunk repositions the stream to the server's offset.
        if (!content.CanSeek)
            return Result.Fail<UploadTicket>(
                TusUploaderStrings.StreamMustBeSeekable,
                null);

        var ticket = resume;
        if (ticket is { } given && !UriOrigin.Same(given.UploadAddress, collection))
        {
            securityLog.Warn(UploadEvents.ForeignLocation,
                TusUploaderStrings.ResumeLocationOutsideCollection,
                new (string, object)[]
                {
                    (TusUploaderStrings.CollectionProperty, Describe(collection)),
                    (TusUploaderStrings.LocationProperty, Describe(given.UploadAddress)),
                });
            ticket = null;
        }
        // A ticket for another length names an upload whose declared Upload-Length will never
        // match this stream, so a new one is created instead.
        if (ticket is null || ticket.Length != content.Length)
        {
            var created = await CreateAsync(collection, content.Length, metadata, cancellation).ConfigureAwait(false);
            if (!created.TryGetValue(out var fresh, out var failure))
                return Result.Fail<UploadTicket>(failure);

            ticket = fresh;
        }

        // This runs for resumed tickets too, so the caller always holds the ticket in use before
        // any byte leaves.
        onTicket(ticket);

        // The start comes from the server even for a fresh upload, never from the ticket.
        var known = await OffsetAsync(ticket, cancellation).ConfigureAwait(false);
        if (!known.TryGetValue(out var offset, out var resumeFailure))
            return Result.Fail<UploadTicket>(resumeFailure);

        // If chunkSize is 0, the first read returns 0 and the upload fails as a short stream.
        var buffer = new byte[chunkSize];
        while (offset < ticket.Length)
        {
            cancellation.ThrowIfCancellationRequested();

            // The cursor is moved to the server's offset on every pass, not just advanced. On a
            // resume it starts wherever HEAD said, which may be past bytes already read from the
            // stream.
            content.Position = offset;
            var read = await ReadAsync(content, buffer, cancellation).ConfigureAwait(false);
            // The stream ended before the length declared at creation.
            if (read == 0)
                return Result.Fail<UploadTicket>(TusUploaderStrings.DeclaredEndOfLengthBeforeReachingItsEnd, null);

            // The buffer is reused and is chunkSize long, so each chunk is copied out at its exact
            // length. With a 10 MiB stream and the 4 MiB default, the chunks are 4, 4 and 2 MiB,
            // and the last one carries no stale bytes from the one before.
            var chunk = new byte[read];
            Buffer.BlockCopy(buffer, 0, chunk, 0, read);

            var sent = await AppendAsync(ticket, offset, chunk, cancellation).ConfigureAwait(false);
            if (!sent.TryGetValue(out var next, out var failure))
                return Result.Fail<UploadTicket>(failure);

            // The server must have taken exactly this chunk. If it answers 0 and 4096 bytes were
            // sent, it answered more or less than the chunk, and the loop stops rather than guess
            // where to continue.
            if (next != offset + read)
                return Result.Fail<UploadTicket>(
                    TusUploaderStrings.InvalidResponse,
                    TusUploaderStrings.ReplyMustBeTheOffsetOnePastTheBytesAccepted);

            offset = next;
            // The report carries the absolute offset, not the bytes of this chunk.
            progress?.Report(offset);
        }

        return Result.Ok(ticket);
    }

    /// <summary>
    /// Creates the upload and answers its ticket. A Location that leaves the collection's origin
    /// is refused, so that the upload never follows the server to another host.
    /// </summary>
    private async Task<Result<UploadTicket>> CreateAsync(
        Uri collection, long length, IReadOnlyDictionary<string, string> metadata, CancellationToken cancellation)
    {
        // The request is built inside a factory because an HttpRequestMessage can be sent only
        // once.
        var sent = await send
            .Invoke(() =>
            {
                var request = new HttpRequestMessage(HttpMethod.Post, collection);
                request.Headers.Add(TusUploaderStrings.TusResumableHeader, Version);
                request.Headers.Add(TusUploaderStrings.UploadLengthHeader, length.ToString(CultureInfo.InvariantCulture));
                if (metadata.Count > 0)
                    request.Headers.Add(TusUploaderStrings.UploadMetadataHeader, EncodeMetadata(metadata));
                // Empty content makes the POST carry Content-Length: 0. The length travels in
                // Upload-Length.
                request.Content = new ByteArrayContent(Array.Empty<byte>());
                return request;
            }, cancellation)
            .ConfigureAwait(false);
        if (!sent.TryGetValue(out var response, out var failure))
            return Result.Fail<UploadTicket>(failure);

        using (response)
        {
            // Only 201 counts as created.
            if (response.StatusCode != HttpStatusCode.Created)
            {
                return Result.Fail<UploadTicket>(
                    TusUploaderStrings.CreationStatusCode,
                    ((int)response.StatusCode).ToString(CultureInfo.InvariantCulture));
            }

            var location = response.Headers.Location;
            if (location is null)
                return Result.Fail<UploadTicket>(TusUploaderStrings.InvalidResponse, TusUploaderStrings.LocationMissing);

            var address = location.IsAbsoluteUri ? location : new Uri(collection, location);
            // The check comes after resolving, so relative answers pass and an absolute answer to
            // another host is refused.
            if (!UriOrigin.Same(address, collection))
            {
                securityLog.Warn(UploadEvents.ForeignLocation,
                    TusUploaderStrings.LocationOutsideCollection,
                    new (string, object)[]
                    {
                        (TusUploaderStrings.CollectionProperty, Describe(collection)),
                        (TusUploaderStrings.LocationProperty, Describe(address)),
                    });
                return Result.Fail<UploadTicket>(TusUploaderStrings.ForeignLocationRefused, null);
            }

            return Result.Ok(new UploadTicket(address, length));
        }
    }

    private static string Describe(Uri address) =>
        address.IsAbsoluteUri
            ? address.IsDefaultPort
                ? address.IdnHost
                : string.Concat(address.IdnHost, TusUploaderStrings.Colon, address.Port.ToString(CultureInfo.InvariantCulture))
            : TusUploaderStrings.RelativeAddress;

    /// <summary>Asks the server how many bytes of this upload it already holds.</summary>
    private async Task<Result<long>> OffsetAsync(UploadTicket ticket, CancellationToken cancellation)
    {
        var sent = await send
            .Invoke(() => new HttpRequestMessage(HttpMethod.Head, ticket.UploadAddress)
            {
                Headers = { { TusUploaderStrings.TusResumableHeader, Version } },
            }, cancellation)
            .ConfigureAwait(false);
        if (!sent.TryGetValue(out var response, out var failure))
            return Result.Fail<long>(failure);

        using (response)
        {
            // These statuses mean the server no longer holds the upload, and they get their own
            // message.
            if (response.StatusCode is HttpStatusCode.Forbidden or HttpStatusCode.NotFound
                or HttpStatusCode.Gone)
            {
                return Result.Fail<long>(TusUploaderStrings.ServerNoLongerHoldsTheUpload, null);
            }

            return Position(response, TusUploaderStrings.InvalidResponse);
        }
    }

    /// <summary>
    /// Sends one chunk at its offset and answers the offset the server now holds. Content-Type is
    /// the tus contract; a server that reads the payload by that type alone must see it.
    /// </summary>
    private async Task<Result<long>> AppendAsync(
        UploadTicket ticket, long offset, byte[] chunk, CancellationToken cancellation)
    {
        var sent = await send
            .Invoke(() =>
            {
                var request = new HttpRequestMessage(new HttpMethod(TusUploaderStrings.PatchMethod), ticket.UploadAddress);
                request.Headers.Add(TusUploaderStrings.TusResumableHeader, Version);
                request.Headers.Add(TusUploaderStrings.UploadOffsetHeader, offset.ToString(CultureInfo.InvariantCulture));
                request.Content = new ByteArrayContent(chunk);
                request.Content.Headers.ContentType =
                    new System.Net.Http.Headers.MediaTypeHeaderValue(TusUploaderStrings.OffsetOctetStream);
                return request;
            }, cancellation)
            .ConfigureAwait(false);
        if (!sent.TryGetValue(out var response, out var failure))
            return Result.Fail<long>(failure);

        using (response)
        {
            // Only 204 counts as an accepted chunk.
            if (response.StatusCode != HttpStatusCode.NoContent)
            {
                return Result.Fail<long>(
                    TusUploaderStrings.StatusCode,
                    ((int)response.StatusCode).ToString(CultureInfo.InvariantCulture));
            }

            return Position(response, TusUploaderStrings.InvalidResponse);
        }
    }

    /// <summary>Reads <c>Upload-Offset</c>; without it the client cannot know how far to send, and must not guess.</summary>
    private static Result<long> Position(HttpResponseMessage response, string message)
    {
        if (response.Headers.TryGetValues(TusUploaderStrings.UploadOffsetHeader, out var values) &&
            long.TryParse(values.FirstOrDefault(), NumberStyles.None, CultureInfo.InvariantCulture, out var offset))
        {
            return Result.Ok(offset);
        }

        return Result.Fail<long>(message, TusUploaderStrings.UploadOffsetMissing);
    }

    /// <summary>
    /// Creation's metadata, as tus has it: a comma-separated list of keys, each followed by a space
    /// and its value in base64. Keys are ASCII identifiers; the values are names and paths, and
    /// they must survive an encoding that carries neither commas nor spaces.
    /// </summary>
    internal static string EncodeMetadata(IReadOnlyDictionary<string, string> values) =>
        string.Join(TusUploaderStrings.Comma, values.Select(
            entry =>
                entry.Key + TusUploaderStrings.Space +
                Convert.ToBase64String(Encoding.UTF8.GetBytes(entry.Value))));

    /// <summary>
    /// Fills the buffer, because <c>Stream.Read</c> may answer with less than was asked and a
    /// chunk that came out short would move the cursor by the wrong amount.
    /// </summary>
    private static async Task<int> ReadAsync(Stream stream, byte[] buffer, CancellationToken cancellation)
    {
        var filled = 0;
        while (filled < buffer.Length)
        {
            var read = await stream.ReadAsync(buffer, filled, buffer.Length - filled, cancellation).ConfigureAwait(false);
            // Zero means end of stream, so a short fill happens only at the end.
            if (read == 0)
                break;

            filled += read;
        }

        return filled;
    }
}
