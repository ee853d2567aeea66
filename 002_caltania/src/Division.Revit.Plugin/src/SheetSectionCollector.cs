/*
 * Builds the sheets and annotations section. Non-placeholder sheets are read in ordinal
 * sheet-number order. For each sheet it records the number through the privacy handler, whether
 * the name is filled or default, which title block fields hold text, and its viewports with the
 * views they show. It then records text notes up to the MaxTextNotes option, each with capped text
 * codes. Finally it adds overall counts for text notes, dimensions and revisions. Each sheet's
 * label is registered on the context under its unique id.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using Caltania.Bim.Host.Inventory;
using Caltania.Bim.Inventory;
using Caltania.Bim.Inventory.V2;
using Caltania.Bim.Privacy;
using Autodesk.Revit.DB;
using Navigation;
using Resources;
using Dimension = Autodesk.Revit.DB.Dimension;
using Revision = Autodesk.Revit.DB.Revision;
using TextNote = Autodesk.Revit.DB.TextNote;
using Viewport = Autodesk.Revit.DB.Viewport;

namespace Annotations;

internal sealed class SheetSectionCollector : ISectionCollector<ProjectContext, SheetsAndAnnotationsSection>
{
	private const int MaxTextCodes = 64;

	public string Section => InventoryFiles.SectionName(7);

	public Collected<SheetsAndAnnotationsSection> Collect(ProjectContext context)
	{
		Document doc = context.Document;
		ModelFields fields = context.Fields;
		// Ordinal ordering gives the same sheet order regardless of culture.
		List<ViewSheet> sheets = new FilteredElementCollector(doc).OfClass(typeof(ViewSheet)).Cast<ViewSheet>()
			.Where(s => !s.IsPlaceholder)
			.OrderBy(s => s.SheetNumber, StringComparer.Ordinal)
			.ToList();
		SheetsAndAnnotationsSection section = new SheetsAndAnnotationsSection();
		foreach (ViewSheet sheet in sheets)
		{
			Caltania.Privacy.Fields.FieldParts number = fields.Text(StringTable.ResourceString36(), sheet.SheetNumber);
			Caltania.Privacy.Fields.FieldParts name = fields.Text(StringTable.ResourceString37(), sheet.Name);
			// The label is the sheet number alone when the name is blank; otherwise it is the
			// number, a separator and the name.
			context.Remember(sheet.UniqueId, string.IsNullOrWhiteSpace(sheet.Name) ? sheet.SheetNumber : (sheet.SheetNumber + StringTable.ResourceString38() + sheet.Name));
			Sheet sheetItem = new Sheet
			{
				UniqueId = sheet.UniqueId,
				ElementId = ElementValues.FormatElementId(sheet.Id),
				Number = (number.Designation ?? string.Empty),
				NumberFingerprint = (number.Fingerprint ?? string.Empty)
			};
			bool? filled = name.Filled;
			// An unknown filled state counts as not filled.
			sheetItem.NameFilled = filled.GetValueOrDefault();
			sheetItem.TitleBlockFilled = new TitleBlockFilled
			{
				DesignedBy = ElementValues.HasTextValue(sheet, BuiltInParameter.SHEET_DESIGNED_BY),
				CheckedBy = ElementValues.HasTextValue(sheet, BuiltInParameter.SHEET_CHECKED_BY),
				ApprovedBy = ElementValues.HasTextValue(sheet, BuiltInParameter.SHEET_APPROVED_BY),
				DrawnBy = ElementValues.HasTextValue(sheet, BuiltInParameter.SHEET_DRAWN_BY)
			};
			// NameDefault is left at its initial value when the privacy handler gives no default
			// state.
			filled = name.Default;
			if (filled.HasValue)
			{
				bool @default = filled.GetValueOrDefault();
				sheetItem.NameDefault = @default;
			}
			ICollection<ElementId> viewports = sheet.GetAllViewports();
			foreach (ElementId id in viewports)
			{
				// Ids that do not resolve to a Viewport are skipped; a view that cannot be found
				// gives an empty ViewUniqueId.
				Viewport? viewport = doc.GetElement(id) as Viewport;
				if (viewport != null)
				{
					sheetItem.Viewports.Add(new Caltania.Bim.Inventory.V2.Viewport
					{
						UniqueId = viewport.UniqueId,
						ViewUniqueId = (ElementValues.GetElementUniqueId(doc, viewport.ViewId) ?? string.Empty)
					});
				}
			}
			section.Sheets.Add(sheetItem);
		}
		// The whole list is built first so the total and the truncation flag below reflect all
		// notes, even though only the first MaxTextNotes are recorded.
		List<TextNote> textNotes = new FilteredElementCollector(doc).OfClass(typeof(TextNote)).Cast<TextNote>().ToList();
		foreach (TextNote text in textNotes.Take(context.Options.MaxTextNotes))
		{
			Caltania.Bim.Inventory.V2.TextNote textNote = new Caltania.Bim.Inventory.V2.TextNote
			{
				UniqueId = text.UniqueId,
				ViewUniqueId = (ElementValues.GetElementUniqueId(doc, text.OwnerViewId) ?? string.Empty)
			};
			IReadOnlyList<string>? codes = fields.Text(StringTable.ResourceString39(), text.Text).Codes;
			if (codes != null && codes.Count > 0)
			{
				// Each note keeps at most 64 codes.
				textNote.TextCodes.Add(codes.Take(MaxTextCodes));
			}
			section.TextNotes.Add(textNote);
		}
		section.TextNoteCount = fields.Count(StringTable.ResourceString40(), textNotes.Count);
		section.TextNotesTruncated = textNotes.Count > context.Options.MaxTextNotes;
		// Dimensions are only counted, not loaded.
		section.DimensionCount = fields.Count(StringTable.ResourceString41(), new FilteredElementCollector(doc).OfClass(typeof(Dimension)).GetElementCount());
		section.RevisionCount = fields.Count(StringTable.ResourceString42(), Revision.GetAllRevisionIds(doc).Count);
		// The reported count is the number of sheets.
		return new Collected<SheetsAndAnnotationsSection>(section, sheets.Count);
	}
}
