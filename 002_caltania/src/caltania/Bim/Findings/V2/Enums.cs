/*
 * Three enums for findings data on the wire, each member tagged with its protobuf name;
 * Unspecified is the first member of all three, so it takes the value zero in each.
 */
using Google.Protobuf.Reflection;

namespace Caltania.Bim.Findings.V2;

public enum AuditStatus
{
	[OriginalName("AUDIT_STATUS_UNSPECIFIED")]
	Unspecified,
	[OriginalName("AUDIT_STATUS_ACTIVE")]
	Active,
	[OriginalName("AUDIT_STATUS_UNAVAILABLE")]
	Unavailable
}
public enum Outcome
{
	[OriginalName("OUTCOME_UNSPECIFIED")]
	Unspecified,
	[OriginalName("OUTCOME_VIOLATED")]
	Violated,
	[OriginalName("OUTCOME_REVIEW")]
	Review,
	[OriginalName("OUTCOME_NO_DATA")]
	NoData,
	[OriginalName("OUTCOME_OK")]
	Ok,
	[OriginalName("OUTCOME_NOT_CHECKED")]
	NotChecked
}
public enum UnavailableReason
{
	[OriginalName("UNAVAILABLE_REASON_UNSPECIFIED")]
	Unspecified,
	[OriginalName("UNAVAILABLE_REASON_DOCUMENTS")]
	Documents,
	[OriginalName("UNAVAILABLE_REASON_PLANNED")]
	Planned
}
