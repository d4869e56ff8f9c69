namespace Lorlemex.Signature.Storage.Legacy;

/// <summary>
/// A legacy sample. Record layout: Int32 PlatePosition (1-based, rows of 12), Int32 SampleTypeId
/// (the number of a Common.SampleType member), Int32 datapoint count and that many datapoint
/// records. The sample id is read by the plate, before this record.
/// </summary>
internal class OAFSample
{
    public int PlatePosition { get; set; }
    public int SampleTypeId { get; set; }
    public List<OAFDatapoint> Datapoints { get; } = [];

    internal void ReadFromFile(BinaryReader br, int fileVersion)
    {
        PlatePosition = br.ReadInt32();
        SampleTypeId = br.ReadInt32();
        var datapointCount = br.ReadInt32();
        for (var i = 0; i < datapointCount; i++)
        {
            var datapoint = new OAFDatapoint();
            datapoint.ReadDatapoint(br, fileVersion);
            Datapoints.Add(datapoint);
        }
    }
}
