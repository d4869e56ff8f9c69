using Lorlemex.Signature.Common;
using Lorlemex.Signature.Storage.Dto;

namespace Lorlemex.Signature.Storage.Legacy;

/// <summary>
/// What an .npx file adds to one OAF plate. Layout: GUID (string, "" = none), SamplePlateManifestName
/// (string, the PlateID of its manifest), Boolean QCReviewComplete, QCReviewCompletedBy (string),
/// Int64 RunDate ticks (UTC), ChipBarcode, RunName, InstrumentName, RunUser, PanelLotId (strings),
/// Int32 sample count, then per sample its id (string) followed by the AuxSample record.
/// </summary>
internal class AuxPlate
{
    public Guid? GUID { get; private set; }
    public string? SamplePlateManifestName { get; private set; }
    public bool QCReviewComplete { get; private set; }
    public string? QCReviewCompletedBy { get; private set; }
    public DateTime RunDate { get; private set; }
    public string ChipBarcode { get; private set; } = "";
    public string RunName { get; private set; } = "";
    public string InstrumentName { get; private set; } = "";
    public string RunUser { get; private set; } = "";
    public string PanelLotId { get; private set; } = "";
    /// <summary>
    /// Keyed by sample id.
    /// </summary>
    public Dictionary<string, AuxSample> Samples { get; } = [];

    internal void ReadFromFile(BinaryReader br)
    {
        var guid = br.ReadString();
        GUID = guid == "" ? null : Guid.Parse(guid);
        SamplePlateManifestName = br.ReadString();
        QCReviewComplete = br.ReadBoolean();
        QCReviewCompletedBy = br.ReadString();
        RunDate = new DateTime(br.ReadInt64(), DateTimeKind.Utc);
        ChipBarcode = br.ReadString();
        RunName = br.ReadString();
        InstrumentName = br.ReadString();
        RunUser = br.ReadString();
        PanelLotId = br.ReadString();

        var sampleCount = br.ReadInt32();
        for (var i = 0; i < sampleCount; i++)
        {
            var sampleId = br.ReadString();
            var sample = new AuxSample();
            sample.ReadFromFile(br);
            Samples.Add(sampleId, sample);
        }
    }

    /// <summary>
    /// Copies the run metadata and panel lot onto the plate converted from the OAF plate.
    /// </summary>
    internal void Update(Plate plate)
    {
        plate.RunMetadata = new RunMetadata
        {
            RunDate = RunDate,
            ChipBarcode = ChipBarcode,
            RunName = RunName,
            InstrumentName = InstrumentName,
            User = RunUser
        };
        plate.PlateInformation.PanelLotId = PanelLotId;
    }

    /// <summary>
    /// One curve per datapoint of the plate, found by the datapoint's position in the legacy sample.
    /// </summary>
    internal AmpCurvePlate IntoAmpCurvePlate(Plate plate)
    {
        return new AmpCurvePlate
        {
            Id = plate.Id,
            Samples = plate.Samples.Select(s => new AmpCurveSample
            {
                WellIndex = s.WellIndex,
                Datapoints = s.DataPoints.Select(d => new AmpCurveDatapoint
                {
                    AssayIndex = new AssayIndex(d.AssayIndex),
                    CurveValues = Samples[s.SampleId.Value].AmpCurves[d.OAFDatapointIndex]
                }).ToList()
            }).ToList()
        };
    }

    internal RawProbeFamPlate IntoRawProbeFamPlate(Plate plate)
    {
        return new RawProbeFamPlate
        {
            Id = plate.Id,
            Samples = plate.Samples.Select(s => new RawProbeFamSample
            {
                WellIndex = s.WellIndex,
                Datapoints = s.DataPoints.Select(d => new RawProbeFamDatapoint
                {
                    AssayIndex = new AssayIndex(d.AssayIndex),
                    Values = Samples[s.SampleId.Value].RawProbeFam[d.OAFDatapointIndex]
                }).ToList()
            }).ToList()
        };
    }
}
