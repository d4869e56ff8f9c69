namespace Lorlemex.Signature.Storage.Legacy;

/// <summary>
/// One sample of a manifest. Layout: SampleID (string), Int32 count and that many key/value string
/// pairs (CustomAnnotations).
/// </summary>
internal class AuxSampleDefinition
{
    public string SampleID { get; private set; } = "";
    public Dictionary<string, string> CustomAnnotations { get; } = [];

    internal void ReadFromFile(BinaryReader br)
    {
        SampleID = br.ReadString();
        var annotationCount = br.ReadInt32();
        for (var i = 0; i < annotationCount; i++)
        {
            var key = br.ReadString();
            CustomAnnotations[key] = br.ReadString();
        }
    }
}
