/*
 * Extension used while checking requirements to record found values on an optional state slot; a
 * null slot is ignored, and once FoundKind has a value, the kind, values and data type are left
 * unchanged.
 */
using System.Collections.Generic;
using Caltania.Bim.Ids.V1;

namespace App.Validation;

internal static class ValidationHelpers
{
    /// <summary>Records the first found result on the slot; always returns false.</summary>
    public static bool StoreFoundResult(this RequirementChecker.PropertyCheckState? slot, FoundKind kind, IReadOnlyList<ValueView> values, string dataType)
    {
        if (slot != null)
        {
            if (!slot.FoundKind.HasValue)
            {
                slot.FoundKind = kind;
                slot.Values = values;
                slot.DataType = dataType;
            }
        }
        return false;
    }
}
