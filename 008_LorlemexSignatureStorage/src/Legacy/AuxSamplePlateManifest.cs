namespace Lorlemex.Signature.Storage.Legacy;

/// <summary>
/// The sample manifest of one plate. Layout: PlateID (string), Int32 count and that many
/// CustomAnnotations (column names, strings), Int32 count and that many AuxSampleDefinition records.
/// </summary>
internal class AuxSamplePlateManifest
{
    public string PlateID { get; private set; } = "";
    public List<string> CustomAnnotations { get; } = [];
    public List<AuxSampleDefinition> SampleDefinitions { get; } = [];

    internal void ReadFromFile(BinaryReader br)
    {
        PlateID = br.ReadString();
        var annotationCount = br.ReadInt32();
        for (var i = 0; i < annotationCount; i++)
        {
            CustomAnnotations.Add(br.ReadString());
        }

        var definitionCount = br.ReadInt32();
        for (var i = 0; i < definitionCount; i++)
        {
            var definition = new AuxSampleDefinition();
            definition.ReadFromFile(br);
            SampleDefinitions.Add(definition);
        }
    }
}
