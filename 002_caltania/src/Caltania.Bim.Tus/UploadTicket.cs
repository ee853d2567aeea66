using System;

namespace Caltania.Upload;

/// <summary>Where a created upload lives and how many bytes it will hold.</summary>
public sealed record UploadTicket(Uri UploadAddress, long Length);
