using System.IO;
using System.Text;

namespace Caltania.Diagnostics;

/// <summary>
/// Writes each record as one JSON line to a file. When the file would grow past its size, or was last written on an
/// earlier day, it is moved aside under a dated name, and files moved aside longer ago than the kept days are deleted.
/// </summary>
public sealed class RollingFileSink : ILogSink
{
    private readonly string path;
    private readonly int days;
    private readonly long maxBytes;
    private readonly object gate = new();

    public RollingFileSink(string path, int days, long maxBytes)
    {
        this.path = path;
        this.days = days;
        this.maxBytes = maxBytes;
    }

    public void Write(LogRecord record)
    {
        var line = Encoding.UTF8.GetBytes(LogJson.Format(record) + "\n");
        lock (gate)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
            var file = new FileInfo(path);
            if (file.Exists && (file.Length + line.Length > maxBytes || file.LastWriteTimeUtc.Date < record.Timestamp.UtcDateTime.Date))
            {
                Roll(file);
            }

            using var stream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            stream.Write(line, 0, line.Length);
        }
    }

    private void Roll(FileInfo file)
    {
        var name = Path.GetFileNameWithoutExtension(path);
        var extension = Path.GetExtension(path);
        var folder = file.DirectoryName!;
        file.MoveTo(Path.Combine(folder, name + "-" + DateTime.UtcNow.ToString("yyyyMMdd-HHmmss-fff") + extension));
        foreach (var old in Directory.GetFiles(folder, name + "-*" + extension))
        {
            if (File.GetLastWriteTimeUtc(old) < DateTime.UtcNow.AddDays(-days))
            {
                File.Delete(old);
            }
        }
    }
}
