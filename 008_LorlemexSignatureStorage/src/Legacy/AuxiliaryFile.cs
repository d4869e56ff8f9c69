namespace Lorlemex.Signature.Storage.Legacy;

/// <summary>
/// The auxiliary part of an .npx file. Layout: Int64 ReportGenerationTimeUTC ticks (0 = no report
/// generated), Int32 plate count and the AuxPlate records (one per OAF plate, same order, or none),
/// Int32 manifest count and the AuxSamplePlateManifest records.
/// </summary>
internal class AuxiliaryFile
{
    public DateTime? ReportGenerationTimeUTC { get; }
    public List<AuxPlate> Plates { get; } = [];
    public List<AuxSamplePlateManifest> SamplePlateManifests { get; } = [];

    internal AuxiliaryFile(BinaryReader br)
    {
        var reportGenerationTicks = br.ReadInt64();
        ReportGenerationTimeUTC = reportGenerationTicks == 0 ? null : new DateTime(reportGenerationTicks, DateTimeKind.Utc);

        var plateCount = br.ReadInt32();
        for (var i = 0; i < plateCount; i++)
        {
            var plate = new AuxPlate();
            plate.ReadFromFile(br);
            Plates.Add(plate);
        }

        var manifestCount = br.ReadInt32();
        for (var i = 0; i < manifestCount; i++)
        {
            var manifest = new AuxSamplePlateManifest();
            manifest.ReadFromFile(br);
            SamplePlateManifests.Add(manifest);
        }
    }
}
