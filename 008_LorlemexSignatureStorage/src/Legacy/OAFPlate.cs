using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.DataModel;
using Lorlemex.Signature.Common.domain.DataModel;

namespace Lorlemex.Signature.Storage.Legacy;

/// <summary>
/// A legacy plate. Record layout: Name, PanelShortName (strings), Int32 PanelVersion, Int32 PlateType,
/// Boolean IsRightSideTarget48, Int32 NormalisationMethod, Int32 sample count, then per sample its
/// id (string) followed by the OAFSample record.
/// </summary>
internal class OAFPlate
{
    public string? Name { get; set; }
    public string? PanelShortName { get; set; }
    public int PanelVersion { get; set; }
    public PlateType PlateType { get; set; }
    public bool IsRightSideTarget48 { get; set; }
    public NormalisationMethod NormalisationMethod { get; set; }
    /// <summary>
    /// Keyed by sample id, in file order.
    /// </summary>
    public Dictionary<string, OAFSample> Samples { get; } = [];

    internal void ReadFromFile(BinaryReader br, int fileVersion)
    {
        Name = br.ReadString();
        PanelShortName = br.ReadString();
        PanelVersion = br.ReadInt32();
        PlateType = (PlateType)br.ReadInt32();
        IsRightSideTarget48 = br.ReadBoolean();
        NormalisationMethod = (NormalisationMethod)br.ReadInt32();
        var sampleCount = br.ReadInt32();
        for (var i = 0; i < sampleCount; i++)
        {
            var sampleId = br.ReadString();
            var sample = new OAFSample();
            sample.ReadFromFile(br, fileVersion);
            Samples.Add(sampleId, sample);
        }
    }

    /// <summary>
    /// Builds the stored plate. Datapoints are matched to the panel's assays (and excluded assays)
    /// by id or short name and kept in assay-index order; a datapoint whose assay the panel lacks
    /// is dropped. OAFDatapointIndex keeps each datapoint's position in the legacy sample, which
    /// the auxiliary curve and raw data follow. HasAllDatapoints stays unset, so it is worked out
    /// from the panel when the plate is loaded.
    /// </summary>
    internal Dto.Plate Into(Panel panel, PlateId plateId)
    {
        return new Dto.Plate
        {
            PlateInformation = new Dto.PlateInformation
            {
                PanelId = panel.PanelId,
                PlateId = plateId,
                RerunOf = new RerunOf(""),
                PlateSplitType = PlateType != PlateType.WellPlate48 ? PlateSplitType.None
                    : IsRightSideTarget48 ? PlateSplitType.Right : PlateSplitType.Left
            },
            PlateQcInformation = new Dto.PlateQcInformation(),
            ManualQcState = new ManualQcState(),
            Samples = Samples.Select(s => new Dto.Sample
            {
                SampleId = new SampleId(s.Key),
                SampleType = s.Value.SampleTypeId.SampleTypeIdToSampleType(),
                WellIndex = ToWellIndex(s.Value.PlatePosition),
                FailedReason = "",
                DataPoints = s.Value.Datapoints
                    .Select((datapoint, index) => (datapoint, index,
                        assay: panel.GetAssayFromHeader(datapoint.AssayName) ?? panel.GetExcludedAssayFromHeader(datapoint.AssayName)))
                    .Where(x => x.assay is not null)
                    .OrderBy(x => x.assay!.Index)
                    .Select(x => new Dto.Datapoint
                    {
                        OAFDatapointIndex = x.index,
                        AssayIndex = x.assay!.Index,
                        LorlemexId = x.assay.LorlemexId,
                        CtRaw = x.datapoint.CtValue,
                        QualityResult = x.datapoint.QualityResult.Into(),
                        FailedReason = x.datapoint.FailedReason
                    }).ToList()
            }).ToList()
        };
    }

    /// <summary>
    /// The same position rule as the plate layout of a migrated project (ProjectFileSaver.MigrateManifest).
    /// </summary>
    private WellIndex ToWellIndex(int platePosition)
    {
        var col = (platePosition - 1) % 12 + 1;
        var row = (platePosition - 1) / 12 + 1;
        if (PlateType == PlateType.WellPlate48)
        {
            row *= 2;
            if (col <= 6) row--;
            else col -= 6;
            if (IsRightSideTarget48) col += 6;
        }
        return new WellIndex((row - 1) * WellIndex.Columns + col);
    }
}
