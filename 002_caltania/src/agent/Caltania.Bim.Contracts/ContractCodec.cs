namespace Caltania.Bim.Contracts;

using Google.Protobuf;
using Google.Protobuf.Reflection;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

using Foundation;

using Resources;

using static ContractValidator;
using static Caltania.Foundation.Result;

/// <summary>How a contract reads itself off the wire.</summary>
/// <remarks>
/// <list type="bullet">
/// <item><description>the body's own <c>messageType</c> must match the
/// operation, so a caller who names the wrong message is refused rather than
/// guessed at;</description></item>
/// <item><description>the body is <i>measured as it is read</i>, because a
/// chunked request has no <c>Content-Length</c> to trust.</description></item>
/// </list>
/// </remarks>
public static class ContractCodec
{
    /// <summary>The media type of our messages. The contract rides in a parameter.</summary>
    public const String BinaryMediaType="application/x-protobuf";

    /// <summary>The media type a binary contract is asked for with.</summary>
    public const String MediaType=BinaryMediaType;

    /// <summary>The media type of JSON messages.</summary>
    public const String JsonMediaType="application/json";

    /// <summary>The parameter that names the message type the body is.</summary>
    public const String MessageTypeParameter="messageType";

    /// <summary>Names the message type.</summary>
    /// <param name="descriptor">Value for descriptor.</param>
    /// <returns>A result carrying the computed value.</returns>
    public static MediaTypeHeaderValue ContentType(MessageDescriptor descriptor)
    {
        MediaTypeHeaderValue value=new(BinaryMediaType);

        // NamesAnotherMessage compares this FullName ordinally, so the two must stay in step.
        value.Parameters.Add(new NameValueHeaderValue(MessageTypeParameter)
        {
            Value=descriptor.FullName,
        });
        return value;
    }

    /// <summary>Builds the content.</summary>
    /// <param name="message">Protocol message being inspected.</param>
    /// <returns>A result of the outcome.</returns>
    public static HttpContent Body(IMessage message)
    {
        ByteArrayContent content=new(message.ToByteArray())
        {
            Headers={ ContentType=ContentType(message.Descriptor) },
        };

        return content;
    }

    /// <summary>Runs the operation.</summary>
    /// <param name="content">Value for content.</param>
    /// <param name="expected">Expected.</param>
    /// <returns>True if successful; otherwise false.</returns>
    public static Boolean NamesAnotherMessage(
        HttpContent content,MessageDescriptor expected)
    {
        // The parameter name matches case-insensitively, while the value compares ordinally after
        // stripping the quotes a header parameter may carry.
        String? named=content.Headers.ContentType?.Parameters.
            FirstOrDefault(parameter=>String.Equals(parameter.Name,
                MessageTypeParameter,StringComparison.OrdinalIgnoreCase))?.
            Value?.Trim('"');

        // An *unnamed* body is allowed: the path is then authoritative, which is
        // how a caller who cannot set Content-Type still gets through.
        // A *named* wrong one is definitely a bug, and refusing it early is what
        // gives the caller a useful error rather than a schema violation.
        return named is not null&&!String.Equals(named,expected.FullName,
            StringComparison.Ordinal);
    }

    /// <summary>
    /// Reads content no larger than its limit, checking the limit as bytes
    /// arrive rather than trusting the declared length.
    /// </summary>
    public static async Task<Result<byte[]>> ReadBodyAsync(HttpContent content,
        Int32 maxBytes,String failureCode,CancellationToken cancellation)
    {
        // The declared length is trusted only to refuse early; the limit is
        // always re-checked while reading.
        if(content.Headers.ContentLength is { } declared&&declared>maxBytes)
        {
            // A declared length over the limit is refused before any byte is read.
            return Fail<byte[]>(failureCode,StringTable.TooLargeMessage());
        }

        using Stream stream=await content.ReadAsStreamAsync().
            ConfigureAwait(false);
        using MemoryStream buffered=new MemoryStream();

        Byte[] chunk=new Byte[81920];

        while(true)
        {
            // The read stops at maxBytes + 1 in total, enough to prove an excess without buffering
            // more. Long arithmetic avoids overflow at Int32.MaxValue. While buffered ≤ maxBytes,
            // wanted is at least 1, so a read of 0 always means end of stream. Example: maxBytes
            // 100 and 90 buffered gives wanted = min(81920, 11) = 11.
            Int32 wanted=(Int32)Math.Min(chunk.Length,
                maxBytes+1L-buffered.Length);

            Int32 read=await stream.ReadAsync(chunk,0,wanted,cancellation).
                ConfigureAwait(false);

            if(read==0)
            {
                break;
            }
            buffered.Write(chunk,0,read);

            // One byte over the limit is enough to refuse, whatever Content-Length said.
            if(buffered.Length>maxBytes)
            {
                return Fail<byte[]>(failureCode,StringTable.TooLargeMessage());
            }
        }
        return Ok(buffered.ToArray());
    }

    /// <summary>Builds the from json.</summary>
    /// <typeparam name="T">Published contract message being validated.</typeparam>
    /// <param name="json">Value for json.</param>
    /// <param name="limits">Value for limits.</param>
    /// <param name="failureCode">Value for failure code.</param>
    /// <returns>A result of the outcome.</returns>
    public static Result<T> FromJson<T>(String json,ReadLimits limits,
        String failureCode)
        where T:IMessage<T>,new()
    {
        // Length counts UTF-16 characters, not bytes, so a body with non-ASCII text can exceed
        // MaxBytes once encoded.
        if(json.Length>limits.MaxBytes)
        {
            return Fail<T>(failureCode,StringTable.TooLargeMessage());
        }

        // No AllowUnknownFields: a typo should fail loudly rather than
        // validate green and do nothing.
        JsonParser.Settings settings=new(limits.MaxDepth);

        T message;
        try
        {
            // MaxDepth becomes the parser's recursion limit here.
            message=new JsonParser(settings).Parse<T>(json);
        }
        catch(InvalidProtocolBufferException)
        {
            // Both parser exceptions collapse into one malformed failure; any other exception
            // propagates.
            return Fail<T>(failureCode,StringTable.MalformedMessage());
        }
        catch(InvalidJsonException)
        {
            return Fail<T>(failureCode,StringTable.MalformedMessage());
        }

        return Validated<T>(message,failureCode);
    }

    /// <summary>Builds the from binary.</summary>
    /// <typeparam name="T">Published contract message being validated.</typeparam>
    /// <param name="data">Value for data.</param>
    /// <param name="limits">Value for limits.</param>
    /// <param name="failureCode">Value for failure code.</param>
    /// <returns>A result of the outcome.</returns>
    public static Result<T> FromBinary<T>(Byte[] data,ReadLimits limits,
        String failureCode)
        where T:IMessage<T>,new()
    {
        if(data.Length>limits.MaxBytes)
        {
            return Fail<T>(failureCode,StringTable.TooLargeMessage());
        }

        // This instance supplies the descriptor for the scan and then receives the merge.
        T message=new();

        // Measured before anything is built from it.
        String? excess=Wire.FieldScanner.FirstExcess(message.Descriptor,data,
            limits.MaxFields,limits.MaxDepth);

        if(excess is not null)
        {
            return Fail<T>(failureCode,excess);
        }

        try
        {
            // The scan checks only framing, counts and depth, so content errors still surface here
            // and are mapped to the malformed failure.
            message.MergeFrom(data);
        }
        catch(InvalidProtocolBufferException)
        {
            return Fail<T>(failureCode,StringTable.MalformedMessage());
        }

        return Validated<T>(message,failureCode);
    }

    /// <summary>Sets the to json.</summary>
    /// <param name="message">Protocol message being inspected.</param>
    /// <returns>A string representation.</returns>
    public static String ToJson(IMessage message)
    {
        return JsonFormatter.Default.Format(message);
    }

    /// <summary>Runs the operation.</summary>
    /// <typeparam name="T">Validated.</typeparam>
    /// <param name="message">Protocol message being inspected.</param>
    /// <param name="failureCode">Value for failure code.</param>
    /// <returns>A result of the outcome.</returns>
    private static Result<T> Validated<T>(T message,String failureCode)
        where T:IMessage
    {
        IReadOnlyList<ContractViolation> violations=Validate(message);

        if(violations.Count!=0)
        {
            // At most five violations are listed, and the total count is not reported.
            return Fail<T>(failureCode,StringTable.ViolationsMessage()+
                String.Join(StringTable.ViolationSeparator(),violations.Take(5)));
        }
        return Ok(message);
    }
}
