/*
 * Column heading text for the analysis report, held as exact strings with their case and spacing.
 * Several values spell a heading differently from its constant name, e.g. LodNpx is "LODNPX" and
 * Lql is "LQL", so search by value when tracing where a heading appears.
 */
namespace Lorlemex.Signature.Core;

public static class ArColumns
{
    public const string SampleId = "Sample ID";
    public const string PlateId = "Plate ID";
    public const string AssayShortName = "Assay Short Name";
    public const string Panel = "Panel";
    public const string Reason = "Reason";
    public const string FailedReason = "Failed reason";
    public const string SampleControl = "Sample Control";
    public const string LorlemexPanel = "Lorlemex Panel";
    public const string NumberOfSamples = "No. of samples";
    public const string NormalizationMethod = "Normalization method";
    public const string ExternalControl = "External Control";
    public const string Purpose = "Purpose";
    public const string Replicates = "Replicates";
    public const string Column = "Column";
    public const string Description = "Description";
    public const string Ct = "Ct";
    public const string Npx = "NPX";
    public const string LodNpx = "LODNPX";
    public const string BelowLod = "BelowLOD";
    public const string SampleQc = "SampleQC";
    public const string AssayQc = "AssayQC";
    public const string QuantifiedValue = "QuantifiedValue";
    public const string AboveUloq = "AboveULOQ";
    public const string LodQuant = "LODQuant";
    public const string Lql = "LQL";
    public const string BelowLql = "BelowLQL";
    /// <summary>
    /// From ProjectName to AnalysisLab the values are upper case, unlike the mixed-case headings
    /// before them.
    /// </summary>
    public const string ProjectName = "PROJECT NAME";
    public const string IssueDate = "ISSUE DATE";
    public const string Customer = "CUSTOMER";
    public const string Bdm = "BUSINESS DEVELOPMENT MANAGER";
    public const string AnalysisLab = "ANALYSIS LAB";
}
