/*
 * Takes a run's saved inventory package, attaches any valid IDS results, lets an optional form
 * check refuse it, uploads it with metadata that includes the SHA-256 of the exact bytes sent,
 * starts the remote check and polls its status until a findings report arrives. Control goes
 * CheckAsync to the uploader, then StartCheckAsync, then PollAsync, and any failed step ends the
 * chain early through Result values. All portal traffic goes through the injected SendRequest
 * delegate, and upload traffic goes through GuardSend, which refuses a first request that leaves
 * the upload endpoint's origin. Each response is checked for a foreign message name, read under a
 * size limit and decoded as its expected message type. GetCheckPlanAsync works on its own,
 * fetching a plan and checking each IDS entry's content against its recorded hash.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Caltania.Bim.Addin.V1;
using Caltania.Bim.Contracts;
using Caltania.Bim.Findings;
using Caltania.Bim.Findings.V2;
using Caltania.Bim.Inventory;
using Caltania.Bim.Inventory.V2;
using Caltania.Bim.Ids.V1;
using Caltania.Diagnostics;
using Caltania.Foundation;
using Caltania.Upload;
using Google.Protobuf;
using Resources;

namespace Caltania.Bim.Account
{
    /// <summary>
    /// Uploads a run's inventory package, starts the remote check and polls for its report.
    /// Every portal response is read with a bounded size and decoded against its expected message.
    /// </summary>
    public sealed class RemoteCheck
    {
        /// <summary>
        /// Base address that every endpoint is resolved against, including the uploads address that
        /// GuardSend uses as the allowed origin.
        /// </summary>
        private readonly Uri _appUrl;
        /// <summary>
        /// Takes a request factory rather than a request, and GuardSend allows for that factory
        /// being called more than once.
        /// </summary>
        private readonly SendRequest _send;
        private readonly WorkFolder _folder;
        private readonly int _consentVersion;
        /// <summary>
        /// Upper bound on status requests; with the defaults of 150 polls and a two-second
        /// interval, polling waits about 300 seconds in delays before giving up.
        /// </summary>
        private readonly int _maxPolls;
        /// <summary>
        /// When set, any non-empty list of issues refuses the package before anything is uploaded;
        /// the issue texts themselves are not returned.
        /// </summary>
        private readonly Func<InventoryPackage, IReadOnlyList<string>>? _formCheck;
        /// <summary>
        /// ErrorCodeSearch finds a candidate in its first group and ErrorCodeShape must then accept
        /// that candidate; the one-second timeout bounds matching on portal-supplied text.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex ErrorCodeShape =
            new(StringTable.ResourceString917(),
                System.Text.RegularExpressions.RegexOptions.CultureInvariant,
                TimeSpan.FromSeconds(1));
        private static readonly System.Text.RegularExpressions.Regex ErrorCodeSearch =
            new(StringTable.ResourceString918(),
                System.Text.RegularExpressions.RegexOptions.CultureInvariant,
                TimeSpan.FromSeconds(1));
        public const string ForeignLocation = "upload/foreign-location";
        public const string Malformed = "check/malformed";
        public const string UnsupportedVersion = "check/unsupported-version";
        public const string PlanFailed = "plan/failed";
        public const string PlanMalformed = "plan/malformed";
        public const string FormRefused = "export/form-refused";
        /// <summary>
        /// Cap on bytes read from a refusal body in ReadErrorCodeAsync.
        /// </summary>
        public const int MaxRefusalBytes = 256;
        private readonly Log _log;
        // At most this many IDS results are attached to one package; the rest are skipped.
        public const int MaxIdsResults = 16;
        /// <summary>
        /// Delay between polls, applied only while the check is queued or running.
        /// </summary>
        private readonly TimeSpan _pollInterval;

        public RemoteCheck(
            Uri appUrl,
            SendRequest authorizedSend,
            WorkFolder folder,
            int consentVersion,
            TimeSpan? pollInterval = null,
            int maxPolls = 150,
            Log? log = null,
            Func<InventoryPackage, IReadOnlyList<string>>? formCheck = null)
        {
            _appUrl = appUrl;
            _send = authorizedSend;
            _folder = folder;
            _consentVersion = consentVersion;
            _maxPolls = maxPolls;
            _formCheck = formCheck;
            // Log.Null stands in for a missing log, so later code never checks for null.
            _log = log ?? Log.Null;
            _pollInterval = pollInterval ?? TimeSpan.FromSeconds(2);
        }

        // The run's work folder is deleted once the check finishes, whatever its outcome.
        public async Task<Result<FindingsReport>> CheckAsync(
            string runId,
            IProgress<CheckStage>? stage,
            CancellationToken cancellation,
            IReadOnlyList<IdsResults>? idsResults = null)
        {
            try
            {
                // An unknown run (null directory) and a missing package file give the same
                // failure.
                string? directory = _folder.Resolve(runId);
                string? file = directory is null ? null : Path.Combine(directory, StringTable.ResourceString1172());
                if (file is null
                    || !System.IO.File.Exists(file))
                {
                    return Result.Fail<FindingsReport>(StringTable.ResourceString3764(), null);
                }

                // The package is parsed from disk and then extended with IDS results in memory
                // before anything is sent.
                InventoryPackage package = AttachIdsResults(
                    InventoryPackage.Parser.ParseFrom(System.IO.File.ReadAllBytes(file)), idsResults);
                // With no form check configured, formIssues is null, the pattern below does not
                // match and the upload goes ahead.
                IReadOnlyList<string>? formIssues = _formCheck?.Invoke(package);
                if (formIssues is { Count: > 0 })
                {
                    return Result.Fail<FindingsReport>(StringTable.ResourceString1171(), null);
                }

                // Serialized after the IDS results are attached, so the metadata hash and the
                // uploaded stream cover the same final bytes.
                byte[] packageBytes = package.ToByteArray();
                stage?.Report(CheckStage.Uploading);
                Uri uploadsUri = new(_appUrl, StringTable.ResourceString3765());

                Dictionary<string, string> metadata = BuildFormFields(package, ComputeSha256Hex(packageBytes), _consentVersion);
                using MemoryStream packageStream = new(packageBytes, writable: false);
                // The uploader sends through GuardSend, so its requests are checked against the
                // uploads endpoint's origin.
                TusUploader uploader = new(GuardSend(uploadsUri, _send), 4194304, _log);
                Result<UploadTicket> uploaded = await uploader.UploadAsync(
                    uploadsUri, packageStream, metadata, null, _ => { }, null, cancellation).ConfigureAwait(false);
                if (!uploaded.TryGetValue(out UploadTicket? ticket, out Failure? uploadFailure))
                {
                    return Result.Fail<FindingsReport>(uploadFailure);
                }

                stage?.Report(CheckStage.Checking);
                // On success this yields the status address that PollAsync queries.
                Result<Uri> started = await StartCheckAsync(ticket, cancellation).ConfigureAwait(false);
                if (!started.TryGetValue(out Uri? statusUri, out Failure? startFailure))
                {
                    return Result.Fail<FindingsReport>(startFailure);
                }

                return await PollAsync(statusUri, cancellation).ConfigureAwait(false);
            }
            finally
            {
                _folder.Delete(runId);
            }
        }

        /// <summary>
        /// The upload metadata, built from the same bytes that are sent.
        /// </summary>
        internal static Dictionary<string, string> BuildFormFields(InventoryPackage package, string sha256, int consentVersion)
        {
            Dictionary<string, string> metadata = new()
            {
                [StringTable.ResourceString910()] = StringTable.ResourceString911(),
                [StringTable.ResourceString912()] = InventoryPackage.Descriptor.FullName,
                [StringTable.ResourceString913()] = sha256,
                [StringTable.ResourceString914()] = consentVersion.ToString(CultureInfo.InvariantCulture),
                [StringTable.ResourceString915()] = package.ModelId,
            };
            // The null-conditional chain covers a package with no project info or no project.
            string? code = package.ProjectInfo?.Project?.Code;
            // The project code itself is not sent; a fixed value under its own key only marks that
            // a non-empty code exists, so an empty code adds no entry.
            if (code != null && code.Length > 0)
            {
                metadata[StringTable.ResourceString916()] = StringTable.ResourceString92();
            }
            return metadata;
        }

        /// <summary>
        /// Adds each given IDS result that passes validation, up to <see cref="MaxIdsResults"/>.
        /// Empty input returns the package unchanged.
        /// </summary>
        internal static InventoryPackage AttachIdsResults(InventoryPackage package, IReadOnlyList<IdsResults>? idsResults)
        {
            if (idsResults is null || idsResults.Count == 0)
            {
                return package;
            }
            foreach (IdsResults results in idsResults)
            {
                // The limit counts results already in the package; with 10 present and 8 valid
                // ones given, only the first 6 are added, and with 16 present none are.
                if (package.IdsResults.Count >= MaxIdsResults)
                {
                    break;
                }
                // Validate returns a list of problems, so an empty list means valid; invalid
                // entries are dropped silently and do not count toward the limit.
                if (ContractValidator.Validate(results).Count == 0)
                {
                    package.IdsResults.Add(results);
                }
            }
            return package;
        }

        // Reads a bounded, strict UTF-8 refusal body and extracts an error code from it;
        // any failure yields null.
        internal static async Task<string?> ReadErrorCodeAsync(HttpContent? content, CancellationToken cancellation)
        {
            if (content is null)
            {
                return null;
            }
            // A body over the size limit or a failed read gives null rather than an error.
            Result<byte[]> read = await ContractCodec.ReadBodyAsync(
                content, MaxRefusalBytes, StringTable.ResourceString3768(), cancellation).ConfigureAwait(false);
            if (!read.TryGetValue(out byte[]? bytes, out _))
            {
                return null;
            }

            string text;
            try
            {
                // UTF8Encoding(false, true) throws on invalid bytes instead of inserting
                // replacement characters, so malformed text yields no code.
                text = new System.Text.UTF8Encoding(false, true).GetString(bytes);
            }
            catch (System.Text.DecoderFallbackException)
            {
                return null;
            }
            // A search hit whose first group fails the shape check also yields null, and the
            // caller then falls back to its generic code.
            System.Text.RegularExpressions.Match match = ErrorCodeSearch.Match(text);
            return match.Success && ErrorCodeShape.IsMatch(match.Groups[1].Value)
                ? match.Groups[1].Value
                : null;
        }

        // A missing plan (404) is an empty plan; any other plan must decode and match its hashes.
        public async Task<Result<CheckPlan>> GetCheckPlanAsync(CancellationToken cancellation)
        {
            // CreatePlanRequest is passed as the factory, so the delegate can build a new request
            // whenever it needs one.
            Result<HttpResponseMessage> sent = await _send(CreatePlanRequest, cancellation).ConfigureAwait(false);
            if (!sent.TryGetValue(out HttpResponseMessage? response, out Failure? sendFailure))
            {
                return Result.Fail<CheckPlan>(sendFailure);
            }

            using (response)
            {
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    return Result.Ok(new CheckPlan());
                }
                if (!response.IsSuccessStatusCode)
                {
                    // The numeric status goes into the failure detail as decimal text, for example
                    // 503 becomes "503".
                    int code = (int)response.StatusCode;
                    return Result.Fail<CheckPlan>(
                        StringTable.ResourceString3766(), code.ToString(CultureInfo.InvariantCulture));
                }
                // A response that declares another message type is refused before its body is
                // read.
                if (ContractCodec.NamesAnotherMessage(response.Content, CheckPlan.Descriptor))
                {
                    return Result.Fail<CheckPlan>(StringTable.ResourceString3767(), null);
                }

                Result<byte[]> body = await ContractCodec.ReadBodyAsync(
                    response.Content,
                    ReadLimits.Report.MaxBytes,
                    StringTable.ResourceString3759(),
                    cancellation).ConfigureAwait(false);
                // Each Bind runs only if the step before it succeeded, so a read failure skips
                // decoding and a decode failure skips the hash check.
                return body
                    .Bind(bytes => ContractCodec.FromBinary<CheckPlan>(bytes, ReadLimits.Report, StringTable.ResourceString3759()))
                    .Bind<CheckPlan>(VerifyPlanHashes);
            }
        }

        private static Result<CheckPlan> VerifyPlanHashes(CheckPlan plan)
        {
            // The hash comparison is ordinal and case-sensitive, so the plan must use the same hex
            // format ComputeSha256Hex produces; a plan with no IDS entries passes.
            foreach (PlanIds entry in plan.Ids)
            {
                if (ComputeSha256Hex(entry.Content.ToByteArray()) != entry.Sha256)
                {
                    return Result.Fail<CheckPlan>(StringTable.ResourceString3759(), StringTable.ResourceString913());
                }
            }
            return Result.Ok(plan);
        }

        // Every request sent through the returned delegate must target the same origin as the
        // upload endpoint; the first request built for the check is reused for the first send.
        internal static SendRequest GuardSend(Uri address, SendRequest send)
        {
            return (requestFactory, cancellation) =>
            {
                // The factory is called once up front just to inspect the target address; on a
                // mismatch that request is disposed and send is never called.
                HttpRequestMessage firstRequest = requestFactory();
                if (!IsSameOrigin(firstRequest.RequestUri, address))
                {
                    firstRequest.Dispose();
                    return Task.FromResult(Result.Fail<HttpResponseMessage>(StringTable.ResourceString3761(), null));
                }
                // The flag is captured per outer call, so the first request the inner factory
                // hands to send is the one already checked, and any later call builds a new one.
                bool firstRequestUsed = false;
                return send(() =>
                {
                    if (firstRequestUsed)
                    {
                        return requestFactory();
                    }
                    firstRequestUsed = true;
                    return firstRequest;
                }, cancellation);
            };
        }

        // Scheme, host and port must all match.
        private static bool IsSameOrigin(Uri? address, Uri origin)
        {
            // IsAbsoluteUri is tested first because Scheme and Host throw on a relative Uri; Port
            // reports the scheme default, so an explicit default port equals an omitted one, and
            // scheme and host compare case-insensitively.
            return address != null
                && address.IsAbsoluteUri
                && string.Equals(address.Scheme, origin.Scheme, StringComparison.OrdinalIgnoreCase)
                && string.Equals(address.Host, origin.Host, StringComparison.OrdinalIgnoreCase)
                && address.Port == origin.Port;
        }

        internal static string ComputeSha256Hex(byte[] bytes)
        {
            using SHA256 hash = SHA256.Create();
            byte[] digest = hash.ComputeHash(bytes);
            // Two characters per digest byte, so a 32-byte SHA-256 digest becomes 64 characters.
            char[] characters = new char[digest.Length * 2];
            for (int index = 0; index < digest.Length; index++)
            {
                string pair = digest[index].ToString(StringTable.ResourceString875(), CultureInfo.InvariantCulture);
                characters[2 * index] = pair[0];
                characters[2 * index + 1] = pair[1];
            }
            return new string(characters);
        }

        /// <summary>
        /// Every request built here asks for the same single Accept media type.
        /// </summary>
        private static HttpRequestMessage CreateRequest(HttpMethod method, Uri address, HttpContent? content = null) =>
            new(method, address)
            {
                Content = content,
                Headers = { Accept = { new MediaTypeWithQualityHeaderValue(StringTable.ResourceString897()) } },
            };

        private async Task<Result<Uri>> StartCheckAsync(UploadTicket ticket, CancellationToken cancellation)
        {
            // The upload id is the last path segment without its slashes; segments "/", "files/",
            // "abc/" give "abc".
            StartCheckRequest request = new()
            {
                UploadId = ticket.UploadAddress.Segments[ticket.UploadAddress.Segments.Length - 1].Trim('/'),
            };
            // The request is validated locally so a malformed id fails before any network call.
            if (ContractValidator.Validate(request).Count > 0)
            {
                return Result.Fail<Uri>(StringTable.ResourceString3760(), StringTable.ResourceString3769());
            }

            // The factory builds a new body on each call, so the delegate may send it more than
            // once.
            Result<HttpResponseMessage> sent = await _send(
                () => CreateRequest(HttpMethod.Post, new Uri(_appUrl, StringTable.ResourceString3762()), ContractCodec.Body(request)),
                cancellation).ConfigureAwait(false);
            if (!sent.TryGetValue(out HttpResponseMessage? start, out Failure? startFailure))
            {
                return Result.Fail<Uri>(startFailure);
            }

            using (start)
            {
                // Only 202 Accepted counts as started, so even a 200 is treated as a refusal; a
                // code from the body takes precedence over the generic one, with the status as
                // detail.
                if (start.StatusCode != HttpStatusCode.Accepted)
                {
                    int refused = (int)start.StatusCode;
                    string status = refused.ToString(CultureInfo.InvariantCulture);
                    string? errorCode = await ReadErrorCodeAsync(start.Content, cancellation).ConfigureAwait(false);
                    return Result.Fail<Uri>(errorCode ?? StringTable.ResourceString3770(), status);
                }
                if (ContractCodec.NamesAnotherMessage(start.Content, StartCheckResponse.Descriptor))
                {
                    return Result.Fail<Uri>(StringTable.ResourceString3767(), null);
                }

                Result<byte[]> body = await ContractCodec.ReadBodyAsync(
                    start.Content,
                    ReadLimits.Small.MaxBytes,
                    StringTable.ResourceString3760(),
                    cancellation).ConfigureAwait(false);
                // EscapeDataString keeps the check id inside one path segment, for example "a/b"
                // becomes "a%2Fb".
                return body
                    .Bind(bytes => ContractCodec.FromBinary<StartCheckResponse>(bytes, ReadLimits.Small, StringTable.ResourceString3760()))
                    .Map(decoded => new Uri(_appUrl, StringTable.ResourceString3763() + Uri.EscapeDataString(decoded.CheckId)));
            }
        }

        // Polls the check's status until it is done, failed, unexpected, or the poll limit is reached.
        private async Task<Result<FindingsReport>> PollAsync(Uri statusUri, CancellationToken cancellation)
        {
            for (int attempt = 0; attempt < _maxPolls; attempt++)
            {
                Result<HttpResponseMessage> polled = await _send(
                    () => CreateRequest(HttpMethod.Get, statusUri),
                    cancellation).ConfigureAwait(false);
                if (!polled.TryGetValue(out HttpResponseMessage? response, out Failure? pollFailure))
                {
                    return Result.Fail<FindingsReport>(pollFailure);
                }

                Result<CheckStatus> status;
                using (response)
                {
                    // Any non-success status ends polling at once, with no further attempts.
                    if (!response.IsSuccessStatusCode)
                    {
                        int code = (int)response.StatusCode;
                        return Result.Fail<FindingsReport>(
                            StringTable.ResourceString3770(), code.ToString(CultureInfo.InvariantCulture));
                    }
                    if (ContractCodec.NamesAnotherMessage(response.Content, CheckStatus.Descriptor))
                    {
                        return Result.Fail<FindingsReport>(StringTable.ResourceString3767(), null);
                    }

                    Result<byte[]> body = await ContractCodec.ReadBodyAsync(
                        response.Content,
                        ReadLimits.Report.MaxBytes,
                        StringTable.ResourceString3760(),
                        cancellation).ConfigureAwait(false);
                    // Decoding finishes inside the using block, so the response is disposed before
                    // any delay.
                    status = body.Bind(bytes => ContractCodec.FromBinary<CheckStatus>(bytes, ReadLimits.Report, StringTable.ResourceString3760()));
                }

                if (!status.TryGetValue(
                        out CheckStatus? decoded,
                        out Failure? statusFailure))
                {
                    return Result.Fail<FindingsReport>(statusFailure);
                }

                switch (decoded.State)
                {
                    case CheckState.Queued:
                    case CheckState.Running:
                        // A cancelled delay throws OperationCanceledException, which leaves
                        // CheckAsync through its finally block.
                        await Task.Delay(_pollInterval, cancellation).ConfigureAwait(false);
                        break;
                    case CheckState.Done:
                        // A Done state without a report is a failure; a present report is
                        // normalized before it is returned.
                        return decoded.Report is null
                            ? Result.Fail<FindingsReport>(
                                StringTable.ResourceString3760(), StringTable.ResourceString3771())
                            : Result.Ok(ReportReader.Normalize(decoded.Report));
                    case CheckState.Failed:
                        // The portal's failure text is not passed on.
                        return Result.Fail<FindingsReport>(
                            StringTable.ResourceString3770(), null);
                    // States outside the known ones fail at once rather than being polled again.
                    default:
                        return Result.Fail<FindingsReport>(
                            StringTable.ResourceString3760(), StringTable.ResourceString89());
                }
            }
            // Reached only when every one of the _maxPolls attempts saw Queued or Running.
            return Result.Fail<FindingsReport>(
                StringTable.ResourceString3772(), null);
        }

        /// <summary>
        /// The plan endpoint is resolved against the same base address as the other endpoints.
        /// </summary>
        private HttpRequestMessage CreatePlanRequest() =>
            CreateRequest(HttpMethod.Get, new Uri(_appUrl, StringTable.ResourceString919()));
    }
}
