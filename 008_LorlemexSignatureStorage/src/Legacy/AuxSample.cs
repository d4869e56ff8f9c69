namespace Lorlemex.Signature.Storage.Legacy;

/// <summary>
/// The curves and raw readings of one sample, one entry per datapoint of the legacy sample in the
/// same order. Layout: Int32 datapoint count, then per datapoint Int32 count and that many Single
/// amplification curve values, Int32 count and that many Int32 raw probe FAM values.
/// </summary>
internal class AuxSample
{
    public List<List<float>> AmpCurves { get; } = [];
    public List<List<int>> RawProbeFam { get; } = [];

    internal void ReadFromFile(BinaryReader br)
    {
        var datapointCount = br.ReadInt32();
        for (var i = 0; i < datapointCount; i++)
        {
            var ampCurve = new List<float>();
            var curveLength = br.ReadInt32();
            for (var j = 0; j < curveLength; j++)
            {
                ampCurve.Add(br.ReadSingle());
            }
            AmpCurves.Add(ampCurve);

            var rawProbeFam = new List<int>();
            var rawLength = br.ReadInt32();
            for (var j = 0; j < rawLength; j++)
            {
                rawProbeFam.Add(br.ReadInt32());
            }
            RawProbeFam.Add(rawProbeFam);
        }
    }
}
