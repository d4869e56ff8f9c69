/*
 * Numbered section headings of the analysis report, one constant per heading. The number is part
 * of each string, so adding, removing or reordering a section means renumbering the affected
 * values by hand.
 */
namespace Lorlemex.Signature.Core;

public static class ArSections
{
    public const string ProjectInformation = "1. Project information";
    public const string SampleMatrix = "1.1 Sample matrix";
    public const string ProjectComments = "1.2 Project specific comments";
    public const string QualityControl = "2. Quality Control";
    public const string QualityControlSamples = "2.1 Summary of Quality control of samples";
    public const string QualityControlAssays = "2.2 Summary of Quality control of assays";
    public const string Cv = "2.3 Intra- and Inter-Assay Coefficient of Variance (%CV)";
    public const string ProteinsDetectedAndQuantified = "3. Protein detection and quantification results";
    /// <summary>
    /// The &gt;75% and &gt;50% thresholds in these two headings are fixed text, and nothing here
    /// ties them to a computation.
    /// </summary>
    public const string ProteinsAboveLod = "3.1 Number of proteins with NPX above LOD in >75% of the samples";
    public const string ProteinsWithinLoq = "3.2 Number of proteins quantified within LOQ in >50% of the samples";
    public const string DataOutput = "3.3 Data output";
    public const string WarnedSamples = "4. Samples that did not pass QC";
    public const string ObservedDeviations = "5. Observed deviations";
    public const string DownstreamAnalysis = "6. Downstream analysis";
    public const string SoftwareVersionAndCopyright = "7. Software version and copyright information";
}
