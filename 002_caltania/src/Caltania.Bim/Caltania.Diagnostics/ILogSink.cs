namespace Caltania.Diagnostics;

public enum LogLevel
{
    Debug,
    Information,
    Warning,
    Error
}

/// <summary>Where log records go (a file, or nowhere).</summary>
public interface ILogSink
{
    void Write(LogRecord record);
}
