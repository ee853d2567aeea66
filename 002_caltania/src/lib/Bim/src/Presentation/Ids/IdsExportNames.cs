using Caltania.Bim.Presentation;

// The literals of the IDS exports (IdsExports): the parts of a BCF 2.1 archive and the keys of the CSV and BCF texts.
namespace Caltania.Bim.Presentation.Localization
{
    internal static class Names
    {
        private const string Xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n";
        public const string BcfVersion = "bcf.version";
        public const string BcfVersionXml = Xml + "<Version VersionId=\"2.1\"><DetailedVersion>2.1</DetailedVersion></Version>";
        public const string BcfProject = "project.bcfp";
        public const string BcfIfcHeader = "ids/project/";
        public const string BcfIfcSection = "ids/topic/";
        public const string BcfCameraPrefix = "ids/viewpoint/";
        public const string BcfTopicLabel = "IDS";
        public const string BcfTopicSubjects = " · ";
        public const string BcfCriteriaSeparator = "; ";
        public const string BcfValuePrefix = "IfcGuid ";
        public const string BcfIdentifierPrefix = "id ";
        public const string BcfIdentifierSeparator = " id ";
        public const string BcfTopicStart = Xml + "<Markup>";
        public const string BcfTopFormat = "<Header><File IsExternal=\"true\"><Filename>";
        public const string BcfTopStart = "</Filename><Date>";
        public const string BcfTopEdBr = "</Date></File></Header>";
        public const string BcfTopicDescribed = "<Topic Guid=\"";
        public const string BcfTopicAuthored = "\" TopicType=\"Issue\" TopicStatus=\"Open\">";
        public const string BcfTopicIfc = "<Title>";
        public const string BcfTopicTitleEnd = "</Title>";
        public const string BcfTopicCs = "<CreationDate>";
        public const string BcfTopS3 = "</CreationDate><CreationAuthor>";
        public const string BcfTopicElapsed = "</CreationAuthor>";
        public const string BcfDescriptionStart = "<Description>";
        public const string BcfDescriptionEnd = "</Description></Topic>";
        public const string BcfTopicFixture = "<Viewpoint>viewpoint.bcfv</Viewpoint></Viewpoints>";
        public const string BcfTopMarkup = "</Markup>";
        public const string BcfTopLink = "/markup.bcf";
        public const string BcfMarkupTopic = "/viewpoint.bcfv";
        public const string BcfMarkupOtherVisual = Xml + "<VisualizationInfo>";
        public const string BcfVisibilityStart = "</Viewpoint><Components><Visibility DefaultVisibility=\"false\"><Exceptions>";
        public const string BcfViewpointEnd = "</Exceptions></Visibility></Components></Viewpoint></VisualizationInfo>";
        public const string BcfComponentStart = "<Component IfcGuid=\"";
        public const string BcfComponentMiddle = "\">";
        public const string BcfOriginatingStart = "<AuthoringToolId>";
        public const string BcfOriginatingEnd = "</AuthoringToolId>";
        public const string BcfComponentEnd = "</Component>";

        // An IFC GlobalId: 22 characters of the IFC base-64 alphabet.
        public const string SpecificationPattern = "^[0-9A-Za-z_$]{22}$";
        public const string EscapedQuote = "&quot;";
    }

    /// <summary>The text keys of the IDS exports' column heads and topic labels.</summary>
    internal static class Id
    {
        public const string ResultFile = UiStrings.IdsColFile;
        public const string ResultSpecification = UiStrings.IdsSpecification;
        public const string BcfTopicFailures = UiStrings.IdsVerdictFail;
        public const string BcfTopicPasses = UiStrings.IdsVerdictPass;
    }

    internal static class StamperGuards
    {
        /// <summary>A UTC time as BCF writes it.</summary>
        public const string Iso8601 = "yyyy-MM-dd'T'HH:mm:ss'Z'";
    }
}

// buildingSMART's IdsLib namespace, which IdsExports imports; the audit that stands in for it is stubs/IdsLib.
namespace IdsLib
{
}
