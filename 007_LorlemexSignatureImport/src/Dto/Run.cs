/*
 * Represents one imported run with its metadata and run units, and gives each unit a panel and a
 * plate layout by exact matching. Panel detection compares each unit's parsed assay identifiers
 * with the panels of the run's ProductType and takes the first panel whose identifier set is
 * equal. Layout detection hands one shared layout list to every unit.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.Services.PanelService;

namespace Lorlemex.Signature.Import.Dto;

public class Run
{
    /// <summary>
    /// A new identifier is generated for each instance and cannot be reassigned.
    /// </summary>
    public Guid RunId { get; } = Guid.NewGuid();
    public string RunFile { get; set; } = "";
    public string ChipBarcode { get; set; } = "";
    public string InstrumentId { get; set; } = "";
    public string ImportedFileName { get; set; } = string.Empty;
    public List<RunUnit> RunUnits { get; } = new List<RunUnit>();
    public ProductType ProductType { get; set; }
    public IfcType IfcType { get; set; }
    public DateTime RunDate { get; set; }

    public void PerformPanelDetection(IPanelService panelService)
    {
        foreach (var runUnit in RunUnits)
        {
            var assayIdentifiers = runUnit.GetAssayIdentifiers();

            // Panels are fetched again for each unit; a unit with no matching panel keeps whatever
            // DetectedPanelId it already had.
            var panels = panelService.GetAllPanels().Where(x => x.ProductType == ProductType);
            foreach (var panel in panels)
            {
                var assayAnnotations = panel.GetAssayIdentifiers(true);
                if (assayIdentifiers.SetEquals(assayAnnotations))
                {
                    runUnit.DetectedPanelId = panel.PanelId;

                    break;
                }
            }

        }
    }

    public void PerformPlateLayoutDetection(IEnumerable<PlateLayout> plateLayouts)
    {
        // The layouts are turned into a list once, so every unit walks the same sequence.
        var list = plateLayouts.ToList();

        foreach (var runUnit in RunUnits)
        {
            runUnit.PerformPlateLayoutDetection(list);
        }
    }
}
