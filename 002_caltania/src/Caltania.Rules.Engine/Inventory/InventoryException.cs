using System;
using Resources;

namespace Caltania.Rules.Engine.Inventory;

/// <summary>
/// A coded inventory refusal: a code and a detail, joined into the message.
/// </summary>
public sealed class InventoryException : Exception
{
    /// <summary>
    /// An empty detail leaves the message as the bare code; otherwise code and detail are joined
    /// with a dash.
    /// </summary>
    public InventoryException(string code, string detail)
        : base(code + (detail.Length > 0 ? " — " + detail + StringTable.ResourceString111() : ""))
    {
        Code = code;
        Detail = detail;
    }

    public InventoryException()
    {
        Code = "Invalid";
        Detail = "";
    }

    public InventoryException(string message, Exception inner) : base(message, inner)
    {
        Code = "Invalid";
        Detail = "";
    }

    public string Code { get; }
    public string Detail { get; }
}
