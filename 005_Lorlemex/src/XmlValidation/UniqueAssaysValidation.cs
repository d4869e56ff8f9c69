/*
 * Checks each panel's assay list for duplicate short names and LorlemexIDs, then requires every
 * datafile's children to carry exactly the panel's short names. Validate returns false only when
 * the document has no panel; every other failure is a ValidationException thrown from the helpers,
 * so callers must catch it. ValidatePanel produces the name list that ValidateAssayParameters then
 * compares each datafile against.
 */
using System.Xml;
using ValidationException = System.ComponentModel.DataAnnotations.ValidationException;

namespace XmlValidation;

/// <summary>
/// Validate that the assay names and uniprot ids are unique for each datafile version,
/// and that the assay parameters automatically corresponds to the same list
/// </summary>
public class UniqueAssaysValidation : IConditionalValidation
{
    public UniqueAssaysValidation(XmlDocument xmlDocument)
    {
        XmlDocument = xmlDocument;
    }

    public XmlDocument XmlDocument { get; }

    public bool Validate()
    {
        var panels = XmlDocument.SelectNodes("//panel");
        if(panels is null || panels.Count == 0)
            return false; // invalid

        foreach (XmlNode panel in panels)
        {
            ValidatePanel(panel, out var assayNames);

            var dataFiles = GetPanelVersions(panel);
            foreach (var dataFile in dataFiles)
            {
                ValidateAssayParameters(dataFile, assayNames);
            }
        }

        return true;
    }

    private static void ValidatePanel(
        XmlNode panel,
        out List<string> assayNames)
    {
        // panel_id is read only for messages, but a panel lacking the attribute throws.
        _ = TryParseAttribute(panel, "panel_id", out var panelId);

        var assays = panel["assays"]?.ChildNodes;
        if (assays is null)
            throw new ValidationException($"No assays defined for panel {panelId}");

        // Children with an empty sn are left out of the list; children without an sn attribute
        // throw.
        assayNames = PopulatedShortNames(assays);
        if (assayNames.Distinct().Count() != assayNames.Count)
            throw new ValidationException($"Assays are not unique for panel {panelId}");

        // These are the LorlemexID texts of the assays, checked for duplicates.
        var uniprotIds = GetLorlemexIds(assays);
        if (uniprotIds.Distinct().Count() != uniprotIds.Count)
            throw new ValidationException($"LorlemexIds are not unique for panel {panelId}");
    }

    private static void ValidateAssayParameters(
        XmlNode version,
        ICollection<string> assayNames)
    {
        _ = TryParseAttribute(version, "version", out var versionAttribute);

        var assayParameters = PopulatedShortNames(version.ChildNodes);

        // Every child of the datafile must have an sn attribute; for example panel names A and B
        // against a datafile with only A give counts 1 and 2, which throws.
        if (!assayParameters.All(assayNames.Contains) ||
            assayParameters.Count != assayNames.Count)
            throw new ValidationException($"AssayParameter names not matching for version {versionAttribute}");
    }

    private static List<XmlElement> GetPanelVersions(XmlNode panel)
    {
        var dataFiles = new List<XmlElement>();

        // Only direct datafile children of the panel count, in document order.
        var dataFileNodes = panel.ChildNodes
            .Cast<XmlElement>()
            .Where(node => node.Name == "datafile");

        dataFiles.AddRange(dataFileNodes);

        return dataFiles;
    }

    private static List<string> PopulatedShortNames(XmlNodeList nodes)
    {
        var populatedShortNames = new List<string>();

        foreach (XmlNode node in nodes)
        {
            if (TryParseAttribute(node, "sn", out var shortName))
            {
                populatedShortNames.Add(shortName);
            }
        }

        return populatedShortNames;
    }

    private static List<string> GetLorlemexIds(XmlNodeList nodes)
    {
        var lorlemexIds = new List<string>();

        foreach (XmlNode node in nodes)
        {
            // Assays skipped for an empty sn need no LorlemexID; each of the rest must have a
            // non-empty one.
            if (!TryParseAttribute(node, "sn", out _))
                continue;

            var lorlemexIdElement = node["LorlemexID"];
            if (lorlemexIdElement == null || string.IsNullOrEmpty(lorlemexIdElement.InnerText))
                throw new ValidationException($"{node.InnerXml} is missing 'LorlemexId'");

            var uniprotId = lorlemexIdElement.InnerText;
            lorlemexIds.Add(uniprotId);
        }

        return lorlemexIds;
    }

    private static bool TryParseAttribute(XmlNode node, string name, out string value)
    {
        var attribute = node.Attributes?[name];
        // A missing attribute throws, while a present but empty one returns false.
        if (attribute is null)
            throw new ValidationException($"{node.Name} is missing attribute {name}");

        value = attribute.Value;
        return !string.IsNullOrEmpty(value);
    }
}
