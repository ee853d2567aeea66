/*
 * Builds the schedules section of the inventory. It reads every ordinary schedule view and records
 * its name through the privacy field handler. It stores row and column counts and, for each
 * column, how many body cells hold non-blank text. Rows are limited by the MaxRowsPerSchedule
 * option and columns by a fixed cap, so very large tables are scanned only partly. Each schedule's
 * unique id and name are registered on the context.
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

namespace Annotations;

internal sealed class ScheduleSectionCollector : ISectionCollector<ProjectContext, SchedulesSection>
{
	private const int MaxColumns = 1000;

	public string Section => InventoryFiles.SectionName(6);

	public Collected<SchedulesSection> Collect(ProjectContext context)
	{
		Document doc = context.Document;
		ModelFields fields = context.Fields;
		// Templates, title block revision schedules and internal keynote schedules are left out.
		List<ViewSchedule> schedules = (from s in new FilteredElementCollector(doc).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>()
			where !s.IsTemplate && !s.IsTitleblockRevisionSchedule && !s.IsInternalKeynoteSchedule
			select s).ToList();
		SchedulesSection section = new SchedulesSection();
		foreach (ViewSchedule schedule in schedules)
		{
			TableSectionData data = schedule.GetTableData().GetSectionData(SectionType.Body);
			int rowCount = data.NumberOfRows;
			// The column cap limits only the cells that are scanned; ColumnCount below still
			// reports the full column count.
			int columnCount = Math.Min(data.NumberOfColumns, MaxColumns);
			int rowsToInspect = Math.Min(rowCount, context.Options.MaxRowsPerSchedule);
			Caltania.Privacy.Fields.FieldParts name = fields.Text(StringTable.ResourceString33(), schedule.Name);
			// Stores the real name against the unique id, while the record itself holds only the
			// privacy-processed parts.
			context.Remember(schedule.UniqueId, schedule.Name);
			Schedule item = new Schedule
			{
				UniqueId = schedule.UniqueId,
				Name = name.Code ?? string.Empty,
				NameSource = Parts.SourceOf(name),
				NameFingerprint = name.Fingerprint ?? string.Empty,
				RowCount = fields.Count(StringTable.ResourceString34(), rowCount),
				Truncated = rowCount > rowsToInspect,
				ColumnCount = fields.Count(StringTable.ResourceString35(), data.NumberOfColumns)
			};
			int[] filledByColumn = new int[columnCount];
			for (int row = 0; row < rowsToInspect; row++)
			{
				for (int column = 0; column < columnCount; column++)
				{
					// Reads the text of each body cell in the inspected rows and columns.
					if (!string.IsNullOrWhiteSpace(schedule.GetCellText(SectionType.Body, row, column)))
					{
						filledByColumn[column]++;
					}
				}
			}
			item.FilledByColumn.Add(filledByColumn);
			section.Schedules.Add(item);
		}
		// The reported count is the number of schedules, not rows.
		return new Collected<SchedulesSection>(section, schedules.Count);
	}
}
