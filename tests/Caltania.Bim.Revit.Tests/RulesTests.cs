using Caltania.Bim.Inventory.V2;
using Caltania.Bim.Rules;
using Caltania.Rules.Engine.Packs;
using Caltania.Rules.V1;
using Google.Protobuf;

namespace Caltania.Bim.Revit.Tests;

public class RulesTests
{
    internal static readonly string Markets = FindMarkets();

    private static string FindMarkets()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            var candidate = Path.Combine(dir.FullName, "002_caltania", "rules", "markets");
            if (Directory.Exists(candidate)) return candidate;
        }
        throw new DirectoryNotFoundException("002_caltania/rules/markets");
    }

    internal static InventoryPackage Inventory(params (string Id, double Width)[] doors)
    {
        var elements = new ElementsSection { State = new SectionState { Status = SectionStatus.Collected, ItemCount = doors.Length } };
        foreach (var (id, width) in doors)
            elements.Doors.Add(new Door { UniqueId = id, ElementId = id.Substring(id.Length - 3), TypeName = "ДП 21-" + width / 100, WidthMm = width, HeightMm = 2100 });
        return new InventoryPackage { ModelId = "m-" + new string('0', 32), Platform = "revit", Elements = elements };
    }

    [Fact]
    public void TheOpenSetChecksAnInventoryAndNamesTheDoorThatViolatesTheExitWidth()
    {
        var open = OpenRuleSet.Cut(RulePacks.FromDirectory(Markets, "RU"));
        var result = LocalNorms.CheckOpen(open, "2025.1", Inventory(("door-001", 900), ("door-002", 700)));
        Assert.True(result.Ran, result.Refusal + " " + result.Detail);
        var finding = Assert.Single(result.Report.Findings, f => f.RuleId == "exit_door_width");
        Assert.Equal(Caltania.Bim.Findings.V2.Outcome.Violated, finding.Outcome);
        Assert.Equal("door-002", Assert.Single(finding.Elements).UniqueId);
        var rule = Assert.Single(result.Report.Rules, r => r.Id == "exit_door_width");
        Assert.Equal((2, 1, 1), (rule.Checked, rule.Ok, rule.Violated));
        Assert.DoesNotContain(result.Report.Rules, r => r.Id == "accessible_door_width");
    }
}
