/*
 * Reads model values for one run through the owning privacy instance's whitelist. It uses the
 * run's model key and a read context built once from the project-code consent and the first-line
 * personal-data check. Text-based reads turn any read failure into empty parts, so callers get
 * empty strings instead of errors. ProjectCode also records when an allowed, non-blank code could
 * not be read as text.
 */
using System;
using System.Collections.Generic;
using Caltania.Privacy.Fields;
using Resources;

namespace Caltania.Bim.Privacy;

/// <summary>一回の実行でモデルの項目値をホワイトリスト越しに読む（読めない値は空として扱う）。</summary>
public sealed class ModelFields
{
	private readonly InventoryPrivacy privacy;
	private readonly byte[] modelKey;
	private readonly FieldReadContext context;

	internal ModelFields(InventoryPrivacy privacy, byte[] modelKey, bool projectCodeAllowed)
	{
		this.privacy = privacy;
		this.modelKey = modelKey ?? throw new ArgumentNullException(StringTable.ResourceString764());
		ProjectCodeAllowed = projectCodeAllowed;
		context = new FieldReadContext
		{
			Consent = new Dictionary<string, bool>(StringComparer.Ordinal) { [StringTable.ResourceString763()] = projectCodeAllowed },
			FirstLine = privacy.FirstLine.HasPersonalData
		};
	}

	public bool ProjectCodeAllowed { get; }

	public bool ProjectCodeWithheld { get; private set; }

	public FieldParts Text(string field, string? value)
	{
		var parts = privacy.Whitelist.Read(field, FieldValue.Of(value), privacy.Market, modelKey, context);
		if (parts.Failure is not null) return FieldParts.Empty;
		return parts;
	}

	public string Code(string field, string? value) => Text(field, value).Code ?? string.Empty;

	public string Fingerprint(string field, string? value) => Text(field, value).Fingerprint ?? string.Empty;

	public double? Number(string field, double? value)
	{
		if (!value.HasValue) return null;
		return privacy.Whitelist.Read(field, FieldValue.Of(value.Value), privacy.Market, modelKey, context).Value;
	}

	public int Count(string field, long value)
	{
		var number = privacy.Whitelist.Read(field, FieldValue.Of(value), privacy.Market, modelKey, context).Value;
		// A missing value gives zero; otherwise the int cast drops the fraction, so 3.9 becomes 3.
		if (!number.HasValue) return 0;
		return (int)number.Value;
	}

	public string ProjectCode(string? value)
	{
		if (!ProjectCodeAllowed || string.IsNullOrWhiteSpace(value)) return string.Empty;
		var text = Text(StringTable.ResourceString765(), value).Text;
		// A null text marks the code as withheld, and the flag stays set for the rest of the run.
		if (text == null)
		{
			ProjectCodeWithheld = true;
			return string.Empty;
		}
		return text;
	}
}
