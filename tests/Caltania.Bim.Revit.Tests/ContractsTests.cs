using Caltania.Bim.Addin.V1;
using Caltania.Bim.Contracts;
using Caltania.Bim.Findings;
using Caltania.Bim.Findings.V2;
using Caltania.Bim.Ids.V1;
using Caltania.Bim.Inventory.V2;
using Caltania.Site.V1;
using Google.Protobuf;

namespace Caltania.Bim.Revit.Tests;

public class ContractsTests
{
    static T RoundTrip<T>(T message) where T : IMessage<T>, new()
    {
        var back = ContractCodec.FromBinary<T>(message.ToByteArray(), ReadLimits.Report, "bad").ValueOrThrow();
        Assert.Equal(message, back);
        Assert.Equal(message, ContractCodec.FromJson<T>(ContractCodec.ToJson(message), ReadLimits.Report, "bad").ValueOrThrow());
        return back;
    }

    [Fact]
    public void EveryMessageFamilyRoundTripsThroughTheCodec()
    {
        RoundTrip(new ModelView { IfcSchema = "IFC4", Elements = { new ElementView { Key = "e1", IfcClass = "IfcWall",
            Attributes = { new AttributeView { Name = "Name", Value = new ValueView { Real = 2.5 } } } } } });
        RoundTrip(new IdsFoundValues { Elements = { new ElementFound { Specification = 1, Key = "e1",
            Found = { new FoundValue { Requirement = 2, Kind = FoundKind.NoProperty, Truncated = true } } } } });
        RoundTrip(new ElementsSection { State = new SectionState { Status = SectionStatus.Collected }, Stairs = { new Stairs { UniqueId = "s", RunCount = 2,
            SharedParameters = { new SharedParameter { Guid = "0f8fad5b-d9cb-469f-a165-70867728950e", Source = ParameterSource.Instance, Value = 1 } } } } });
        var status = RoundTrip(new CheckStatus { State = CheckState.Done, Report = new FindingsReport { ModelId = "m",
            Findings = { new Finding { RuleId = "r", Outcome = Outcome.Violated, Measured = 0, Elements = { new ElementReference { UniqueId = "u" } } } } } });
        Assert.True(status.Report.Findings[0].HasMeasured);
        Assert.False(status.Report.Findings[0].HasRequired);
        RoundTrip(new CheckPlan { Ids = { new PlanIds { Name = "a.ids", Content = ByteString.CopyFromUtf8("<ids/>"), Sha256 = "x" } } });
        RoundTrip(new BetaSignupConfig { BotSiteKey = "k", Modules = { "ids" } });
        RoundTrip(new Buf.Validate.FieldRules { Double = new Buf.Validate.DoubleRules { Finite = true } });
    }

    [Fact]
    public void TheValidatorNamesTheFieldPathOfABrokenRuleAndPassesAValidMessage()
    {
        var view = new ModelView { IfcSchema = "IFC4", Elements = { new ElementView { Key = "e1", IfcClass = "IfcWall" }, new ElementView { Key = "", IfcClass = "IfcDoor" } } };
        var violation = Assert.Single(ContractValidator.Validate(view));
        Assert.Equal("elements[1].key", violation.Path);

        var refused = ContractCodec.FromBinary<ModelView>(view.ToByteArray(), ReadLimits.Report, "bad");
        Assert.False(refused.TryGetValue(out _, out var failure));
        Assert.Equal("bad", failure!.Code);

        view.Elements[1].Key = "e2";
        Assert.Empty(ContractValidator.Validate(view));
    }

    [Fact]
    public void EveryRuleTheEmbeddedDescriptorsDeclareIsOneTheValidatorEvaluates()
    {
        Assert.Empty(ContractValidator.UnsupportedRules(new[] {
            ModelViewReflection.Descriptor, ResultsReflection.Descriptor, InventoryReflection.Descriptor }));
    }

    [Fact]
    public void BinaryBodiesBeyondTheirLimitsOrMalformedAreRefused()
    {
        var report = new FindingsReport { Summary = new ReportSummary { Ok = 1 }, Findings = { new Finding { RuleId = "r" } } };
        byte[] data = report.ToByteArray();
        string? Detail(byte[] bytes, ReadLimits limits) =>
            ContractCodec.FromBinary<FindingsReport>(bytes, limits, "bad").TryGetValue(out _, out var f) ? null : f!.Detail;

        Assert.Null(Detail(data, ReadLimits.Small));
        Assert.Equal(Resources.StringTable.TooLargeMessage(), Detail(data, new ReadLimits(data.Length - 1, 100, 8)));
        Assert.Equal(Resources.StringTable.TooManyFieldsMessage(), Detail(data, new ReadLimits(1000, 3, 8)));
        Assert.Equal(Resources.StringTable.TooDeepMessage(), Detail(data, new ReadLimits(1000, 100, 1)));
        Assert.Equal(Resources.StringTable.MalformedMessage(), Detail(data.Take(data.Length - 1).ToArray(), ReadLimits.Small));
    }

    [Fact]
    public void AReportReadsWithUnknownOutcomesAsNotCheckedAndStableCodes()
    {
        var report = ReportReader.FromJson("{\"findings\":[{\"ruleId\":\"r\"}],\"audits\":[{\"id\":\"a\"}]}").ValueOrThrow();
        Assert.Equal(Outcome.NotChecked, report.Findings[0].Outcome);
        Assert.Equal(AuditStatus.Unavailable, report.Audits[0].Status);
        Assert.Equal("no_data", ReportReader.CodeOf(Outcome.NoData));
        Assert.Equal("not_checked", ReportReader.CodeOf(Outcome.Unspecified));
    }
}
