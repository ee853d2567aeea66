/*
 * Runs work at a named boundary and turns any thrown exception into two outputs. It writes an
 * Error log entry with event 9000, and it returns a failed result coded UNCAUGHT whose message is
 * the boundary followed by the exception type name.
 */
using System;
using Caltania.Foundation;

namespace Caltania.Diagnostics;

public static class Guard
{
    public static readonly LogEvent Unhandled = new(9000, "UnhandledException");

    public static Result<T> Run<T>(Log log, string boundary, Func<Result<T>> work)
    {
        try
        {
            return work();
        }
        catch (Exception ex)
        {
            log.Error(Unhandled, ex, "unhandled {Exception} at {Boundary}",
                ("Boundary", boundary));
            return Result.Fail<T>("UNCAUGHT", boundary + ": " + ex.GetType().Name);
        }
    }

    public static Result<bool> Run(Log log, string boundary, Action work)
        => Run(log, boundary, () => { work(); return Result.Ok(true); });
}
