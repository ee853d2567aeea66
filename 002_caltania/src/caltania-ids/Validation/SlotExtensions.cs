/*
 * Records the kind, values and declared type in a non-null failure slot that has no kind yet, and
 * returns false whether or not it wrote anything.
 */
using System.Collections.Generic;
using Caltania.Bim.Ids.V1;

namespace App.Xml;

internal static class SlotExtensions
{
	public static bool SetFoundIfEmpty(
		this IdsValidator.FailureContext? slot,
		FoundKind kind,
		IReadOnlyList<ValueView> values,
		string declaredType)
	{
		if (slot != null && !slot.GetKind().HasValue)
		{
			slot.SetKind(kind);
			slot.SetValues(values);
			slot.SetDeclaredType(declaredType);
		}
		return false;
	}
}
