namespace Lorlemex.Signature.Storage.Legacy;

/// <summary>
/// The user of a legacy audit entry. Record layout: SID and user name, both length-prefixed strings.
/// </summary>
internal class OAFUser
{
    public string SID { get; set; } = "";
    public string UserName { get; set; } = "";

    internal void ReadFromFile(BinaryReader br)
    {
        SID = br.ReadString();
        UserName = br.ReadString();
    }
}
