/*
 * Holds one unit of a run: its samples, assay annotations, and per-well curve and raw probe data.
 * It derives the keys used to detect its panel and plate layout. GetAssayIdentifiers parses only
 * non-blank annotations into a set, so duplicate identifiers collapse. Layout detection picks the
 * first layout whose used wells all carry matching sample annotations.
 */
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Import.Dto;

public class RunUnit
{
    public string Name { get; set; } = "";
    public Dictionary<SampleIndex, Sample> Samples { get; } = new Dictionary<SampleIndex, Sample>();
    public Dictionary<AssayIndex, string> AssayAnnotations { get; } = new Dictionary<AssayIndex, string>();
    public Dictionary<WellIndex, AmpCurveSample> AmpCurveSamples { get; } = new Dictionary<WellIndex, AmpCurveSample>();
    public Dictionary<WellIndex, RawProbeFamSample> RawProbeFamSamples { get; } = new Dictionary<WellIndex, RawProbeFamSample>();
    public PlateSplitType PlateSplitType { get; init; }
    public PanelId? DetectedPanelId { get; internal set; }
    public PlateId? DetectedPlateId { get; private set; }

    public HashSet<string> GetAssayIdentifiers()
    {
        return AssayAnnotations.Values.Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => x.ParseAssayAnnotation()).ToHashSet();
    }

    public void PerformPlateLayoutDetection(IEnumerable<PlateLayout> plateLayouts)
    {
        // ToDictionary throws if two samples share a well index. Samples in wells the layout does
        // not use are ignored.
        var sampleAnnotationsOnPlate =
            Samples.ToDictionary(x => x.Value.WellIndex, x => x.Value.Annotation);
        var plateFound = false;

        // The value is reset so that a failed search leaves null rather than an earlier match.
        DetectedPlateId = null;
        foreach (var plateLayout in plateLayouts)
        {
            foreach (var well in plateLayout.Wells.Where(w => w.SampleType is not SampleType.NotUsed))
            {
                // Any used well that is missing on the plate, or whose sample id differs from the
                // annotation, rejects this layout.
                if (!sampleAnnotationsOnPlate.ContainsKey(well.WellIndex) || well.SampleId.Value != sampleAnnotationsOnPlate[well.WellIndex])
                {
                    plateFound = false;
                    break;
                }

                plateFound = true;
            }

            // plateFound is false on entering each layout, so a layout with no used wells never
            // matches.
            if (plateFound)
            {
                DetectedPlateId = plateLayout.PlateId;
                return;
            }
        }
    }
}
