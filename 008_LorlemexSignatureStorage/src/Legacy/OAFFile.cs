namespace Lorlemex.Signature.Storage.Legacy;

/// <summary>
/// A legacy project (.oaf), read with a BinaryReader (little-endian; strings length-prefixed UTF-8 as
/// BinaryWriter writes them). Layout: Int32 file version (it selects the datapoint record layout),
/// Name, Int32 ProductType, then the strings SampleMatrix, Comment, ReportComment, CustomerName,
/// CustomerEmail, BusinessDeveloperManagerName, BusinessDeveloperManagerEmail, AnalysisLabName,
/// AnalysisLabEmail, PerformedBy, Reviewer; Int32 plate count and the OAFPlate records; Int32
/// audit item count and the OAFAuditItem records.
/// </summary>
internal class OAFFile
{
    public int FileVersion { get; private set; }
    public string Name { get; private set; } = "";
    public ProductType ProductType { get; private set; }
    public string SampleMatrix { get; private set; } = "";
    public string Comment { get; private set; } = "";
    public string ReportComment { get; private set; } = "";
    public string CustomerName { get; private set; } = "";
    public string CustomerEmail { get; private set; } = "";
    public string BusinessDeveloperManagerName { get; private set; } = "";
    public string BusinessDeveloperManagerEmail { get; private set; } = "";
    public string AnalysisLabName { get; private set; } = "";
    public string AnalysisLabEmail { get; private set; } = "";
    public string PerformedBy { get; private set; } = "";
    public string Reviewer { get; private set; } = "";
    public List<OAFPlate> Plates { get; } = [];
    public List<OAFAuditItem> OAFAuditItems { get; } = [];

    public OAFFile(string path)
    {
        using var br = new BinaryReader(File.OpenRead(path));
        ReadFromFile(br);
    }

    /// <summary>
    /// Reads the .oaf part at the reader's position, as inside an .npx file.
    /// </summary>
    internal OAFFile(BinaryReader br)
    {
        ReadFromFile(br);
    }

    private void ReadFromFile(BinaryReader br)
    {
        FileVersion = br.ReadInt32();
        Name = br.ReadString();
        ProductType = (ProductType)br.ReadInt32();
        SampleMatrix = br.ReadString();
        Comment = br.ReadString();
        ReportComment = br.ReadString();
        CustomerName = br.ReadString();
        CustomerEmail = br.ReadString();
        BusinessDeveloperManagerName = br.ReadString();
        BusinessDeveloperManagerEmail = br.ReadString();
        AnalysisLabName = br.ReadString();
        AnalysisLabEmail = br.ReadString();
        PerformedBy = br.ReadString();
        Reviewer = br.ReadString();

        var plateCount = br.ReadInt32();
        for (var i = 0; i < plateCount; i++)
        {
            var plate = new OAFPlate();
            plate.ReadFromFile(br, FileVersion);
            Plates.Add(plate);
        }

        var auditItemCount = br.ReadInt32();
        for (var i = 0; i < auditItemCount; i++)
        {
            var item = new OAFAuditItem();
            item.ReadFromFile(br);
            OAFAuditItems.Add(item);
        }
    }
}
