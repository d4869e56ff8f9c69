namespace Lorlemex.Signature.Storage.Legacy;

/// <summary>
/// A legacy .npx file: the .oaf layout (OAFFile) directly followed by the auxiliary part
/// (AuxiliaryFile), in one stream.
/// </summary>
internal class NpxFile
{
    public OAFFile OAFFile { get; }
    public AuxiliaryFile AuxiliaryFile { get; }

    public NpxFile(string path)
    {
        using var br = new BinaryReader(File.OpenRead(path));
        OAFFile = new OAFFile(br);
        AuxiliaryFile = new AuxiliaryFile(br);
    }
}
