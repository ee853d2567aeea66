using Caltania.Diagnostics;

namespace Caltania.Upload;

/// <summary>The upload's log events.</summary>
public static class UploadEvents
{
    public static readonly LogEvent ForeignLocation = new(1220, TusUploader.ForeignLocationCode);
}
