namespace Caltania.Upload;

/// <summary>The tus protocol's names and the uploader's failure codes and messages.</summary>
internal static class TusUploaderStrings
{
    public const string TusResumableHeader = "Tus-Resumable";
    public const string UploadLengthHeader = "Upload-Length";
    public const string UploadMetadataHeader = "Upload-Metadata";
    public const string UploadOffsetHeader = "Upload-Offset";
    public const string PatchMethod = "PATCH";
    public const string OffsetOctetStream = "application/offset+octet-stream";

    public const string StreamMustBeSeekable = "upload/stream-not-seekable";
    public const string DeclaredEndOfLengthBeforeReachingItsEnd = "upload/stream-ended-early";
    public const string InvalidResponse = "upload/invalid-response";
    public const string CreationStatusCode = "upload/creation-status";
    public const string StatusCode = "upload/status";
    public const string ServerNoLongerHoldsTheUpload = "upload/gone";
    public const string ForeignLocationRefused = TusUploader.ForeignLocationCode;

    public const string ReplyMustBeTheOffsetOnePastTheBytesAccepted = "offset-not-past-chunk";
    public const string LocationMissing = "location-missing";
    public const string UploadOffsetMissing = "upload-offset-missing";

    public const string ResumeLocationOutsideCollection = "The remembered upload lies outside the collection's origin; a new upload is created.";
    public const string LocationOutsideCollection = "The server placed the upload outside the collection's origin; the upload is refused.";
    public const string CollectionProperty = "Collection";
    public const string LocationProperty = "Location";
    public const string RelativeAddress = "(relative)";

    public const string Colon = ":";
    public const string Comma = ",";
    public const string Space = " ";
}
