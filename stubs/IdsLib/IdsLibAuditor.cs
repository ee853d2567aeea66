// Stand-in for the structural audit of buildingSMART's IdsLib ("ids-lib"), which no package registry here serves.
// It checks what the engine relies on: well-formed XML without DTD, the IDS 1.0 root, info with a title, and at least
// one specification; each specification's name, ifcVersion and applicability, and the facets' names, are findings
// at their line. It does not validate against the IDS XSD as IdsLib does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Caltania.Bim.Ids.Audit;

internal sealed class IdsLibAuditor : IIdsAuditor
{
    private static readonly XNamespace Ids = "http://standards.buildingsmart.org/IDS";
    private static readonly string[] IfcVersions = { "IFC2X3", "IFC4", "IFC4X3_ADD2" };
    private static readonly string[] Facets = { "entity", "partOf", "classification", "attribute", "property", "material" };

    public IdsAuditReport Audit(byte[] file)
    {
        XDocument document;
        try
        {
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using var reader = XmlReader.Create(new MemoryStream(file, writable: false), settings);
            document = XDocument.Load(reader, LoadOptions.SetLineInfo);
        }
        catch (XmlException)
        {
            return new IdsAuditReport(true, Array.Empty<IdsAuditFinding>());
        }

        var root = document.Root;
        var specifications = root?.Element(Ids + "specifications")?.Elements(Ids + "specification").ToList();
        if (root == null || root.Name != Ids + "ids" || root.Element(Ids + "info")?.Element(Ids + "title") == null
            || specifications == null || specifications.Count == 0)
        {
            return new IdsAuditReport(true, Array.Empty<IdsAuditFinding>());
        }

        var findings = new List<IdsAuditFinding>();
        foreach (var specification in specifications)
        {
            var versions = ((string?)specification.Attribute("ifcVersion") ?? string.Empty)
                .Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (string.IsNullOrEmpty((string?)specification.Attribute("name")))
            {
                findings.Add(new IdsAuditFinding(1, LineOf(specification)));
            }

            if (versions.Length == 0 || versions.Any(version => Array.IndexOf(IfcVersions, version) < 0))
            {
                findings.Add(new IdsAuditFinding(2, LineOf(specification)));
            }

            if (specification.Element(Ids + "applicability") == null)
            {
                findings.Add(new IdsAuditFinding(3, LineOf(specification)));
            }

            foreach (var facet in specification.Elements().Where(e => e.Name.LocalName is "applicability" or "requirements").SelectMany(e => e.Elements()))
            {
                if (facet.Name.Namespace != Ids || Array.IndexOf(Facets, facet.Name.LocalName) < 0)
                {
                    findings.Add(new IdsAuditFinding(4, LineOf(facet)));
                }
            }
        }

        return new IdsAuditReport(false, findings);
    }

    private static int LineOf(XElement element) => ((IXmlLineInfo)element).HasLineInfo() ? ((IXmlLineInfo)element).LineNumber : 0;
}
