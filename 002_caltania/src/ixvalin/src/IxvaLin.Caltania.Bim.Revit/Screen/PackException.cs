using System;

namespace Caltania.Privacy.Engine;

/// <summary>A rule pack that cannot serve the engine: a missing, malformed or unsupported document or entry.</summary>
public sealed class PackException : Exception
{
    public PackException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// The inner exception keeps the underlying failure, such as a dialect error from compiling.
    /// </summary>
    public PackException(string message, Exception inner)
        : base(message, inner)
    {
    }

    public PackException()
    {
    }
}
