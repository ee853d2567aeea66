using System;

namespace Caltania.Privacy.Engine;

/// <summary>
/// Base exception of the depersonalization engine.
/// </summary>
public class NoSecondLayerException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="NoSecondLayerException"/> class.
    /// </summary>
    public NoSecondLayerException(string message) : base(message) { }
    /// <summary>
    /// Initializes a new instance of the <see cref="NoSecondLayerException"/> class.
    /// </summary>
    public NoSecondLayerException() { }
    /// <summary>
    /// Initializes a new instance of the <see cref="NoSecondLayerException"/> class.
    /// </summary>
    public NoSecondLayerException(string message, Exception inner) : base(message, inner) { }
}
