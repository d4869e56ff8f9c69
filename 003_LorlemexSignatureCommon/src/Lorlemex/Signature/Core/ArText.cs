/*
 * Fixed paragraphs, labels and column descriptions for the analysis report, several of them
 * composite format strings with numbered placeholders. Some paragraphs come in product-specific
 * variants, such as QcParagraph1 and QcParagraph1Target96, and the caller picks one. Several
 * sentences restate QC limits and status labels that are defined elsewhere as literal text, so
 * changes to those definitions must be mirrored here by hand.
 */
namespace Lorlemex.Signature.Core;

public static class ArText
{
    /// <summary>
    /// Takes one argument placed before " Analysis Report"; formatting with "Demo" gives "Demo
    /// Analysis Report".
    /// </summary>
    public const string Title = "{0} Analysis Report";
    /// <summary>
    /// Reads "N/A", which differs from the "NA" label quoted in AssayQc5.
    /// </summary>
    public const string Na = "N/A";
    /// <summary>
    /// Needs two arguments. {0} names the normalized data, and {1} is placed directly before " a
    /// natural bimodal distribution", so it must carry the verb, e.g. "it has".
    /// </summary>
    public const string CommentsParagraph = "Please note that data for {0} has been IPC normalized because {1} a natural bimodal distribution. For more information please contact support.";
    public const string QcParagraph1 = "Three internal Controls are added to each sample; the Incubation Control, the Extension Control and the Detection Control. The Extension Control is used for data normalization of each sample. The Incubation Control and the Detection Control are used for quality control of samples and assays.";
    /// <summary>
    /// Four-control variant of QcParagraph1; the two differ in the control count and in which
    /// incubation control counts towards QC.
    /// </summary>
    public const string QcParagraph1Target96 = "Four internal Controls are added to each sample; Incubation Control 1 and 2, the Extension Control and the Detection Control. The Extension Control is used for data normalization of each sample. Incubation Control 1 and the Detection Control are used for quality control of samples and assays. Incubation Control 2 is not used for formal quality control.";
    public const string QcParagraph2 = "A set of external Controls are added on each plate, as described in the below table.";
    public const string QcSamplesHeading = "Quality control of samples:";
    /// <summary>
    /// The 0.3 NPX figure is written into the text and matches
    /// QcLimits.InternalControlAllowedMedianDeviation; changing that limit does not update this
    /// sentence.
    /// </summary>
    public const string QcSamplesParagraph1 = "The quality of each sample is assessed by evaluating the deviation of the Incubation and Detection Controls from the plate median for each of those two Controls, where the plate median is computed separately for external Controls and customer samples. Samples that deviate more than 0.3 NPX from its reference median get a QC warning. Data from samples with a warning should be treated with caution.";
    /// <summary>
    /// The limit of more than 5 failed datapoints is stated here only as text.
    /// </summary>
    public const string QcSamplesParagraph2 = "A sample will fail QC if the data for the Extension Control is missing or more than 5 datapoints for this sample failed. There will be no data available for failed samples.";
    public const string QcAssaysHeading = "Quality control of assays:";
    public const string QcAssaysParagraph = "An assay will get an assay warning if any of the below conditions is fulfilled:";
    /// <summary>
    /// The "less than two valid replicates" wording matches the minimum replicate counts of 2 in
    /// QcLimits, again as literal text.
    /// </summary>
    public const string QcAssaysBullet1 = "There is less than two valid replicates for the Negative Control.";
    /// <summary>
    /// Takes one argument naming the control whose precision is judged; QcAssaysBullet4 has the
    /// same wording.
    /// </summary>
    public const string QcAssaysBullet2 = "The precision of {0} is too low (assay dependent).";
    public const string QcAssaysBullet3 = "There is less than two valid replicates for {0}.";
    public const string QcAssaysBullet4 = "The precision of {0} is too low (assay dependent).";
    /// <summary>
    /// The caveat about absolute quantification is part of this string and appears wherever the
    /// bullet does.
    /// </summary>
    public const string QcAssaysBullet5 = "The accuracy of {0} is too low (assay dependent). Note: This condition does not apply to panels without support for absolute quantification.";
    public const string QcAssaysParagraph2 = "Data from assays with a warning should be treated with caution.";
    /// <summary>
    /// {0} names the control whose valid replicates decide assay failure. The text defines a valid
    /// replicate as one that passed sample QC and whose datapoint the instrument passed.
    /// </summary>
    public const string QcAssaysParagraph3 = "An assay will fail quality control if {0} has less than two valid replicates. A replicate is considered valid if the replicate has passed quality control for samples and the datapoint for the assay is passed by the instrument. There will be no data available for failed assays.";
    /// <summary>
    /// The single placeholder comes after the last period, so whatever is passed is appended as a
    /// following sentence after a space.
    /// </summary>
    public const string Cv = "The average Intra- and Inter-CVs reported below are based on the Sample Controls that have been analyzed on each plate. The calculations are made using NPX values. {0}";
    public const string CvTarget96SampleControl = "The usage of Sample Controls is recommended; these are not provided with the reagent kit.";
    /// <summary>
    /// States semicolon column separators and period decimals; if the export format changes, this
    /// sentence must change with it.
    /// </summary>
    public const string DataOutput1 = "All Samples and Sample Controls included in the project are presented in a separate data export text file with long format, semi-colon as column separator and period as decimal separator. A subset of the data export columns is described below.";
    public const string DataOutput2 = "Datapoints from samples and assays that do not pass QC should be treated with caution. Please contact Support team for more detailed information regarding the content in the output file.";
    /// <summary>
    /// Alternative wording for the LOQ section, phrased for relative-quantification panels.
    /// </summary>
    public const string ProteinsWithinLoqNa = "Not applicable for panels with relative quantification.";
    /// <summary>
    /// Takes the software version string as its only argument.
    /// </summary>
    public const string SoftwareVersion = "The Analysis Report has been generated using NPX™ Signature version {0}.";
    /// <summary>
    /// DownstreamAnalysis1 to 3 and the two link constants read as one paragraph when joined in the
    /// order 1, Link1, 2, Link2, 3. Each text piece ends with an opening parenthesis that the next
    /// text piece closes, so any other order leaves the brackets unmatched.
    /// </summary>
    public const string DownstreamAnalysis1 = "To deepen your insights on proteomic data, we encourage you to sign up for Lorlemex's open-access platform Lorlemex® Insight (insight.lorlemex.example), with analytical and visualization tools and shared data sets such as Disease Atlas and Normal Ranges. Combined with shared expertise and other scientific data sources, Lorlemex Insight provides users with a faster time to biological conclusions and to understand disease. Lorlemex Insight also has functionality for basic data visualizations and statistical analyses, Stat Analyzer (";
    public const string DownstreamAnalysisLink1 = "https://insight.lorlemex.example/tools/stat-analyzer";
    public const string DownstreamAnalysis2 = "). If you want to use R programming, we provide Lorlemex® Analyze (";
    public const string DownstreamAnalysisLink2 = "https://cran.r-project.org/web/packages/LorlemexAnalyze/index.html";
    public const string DownstreamAnalysis3 = "), a comprehensive R-package designed to facilitate quality control, normalization, and analysis of Lorlemex data.";
    /// <summary>
    /// Stands alone, with no bracket tying it to the pieces above.
    /// </summary>
    public const string DownstreamAnalysis4 = "For more information about Lorlemex please visit www.lorlemex.example where you will find information about all of Lorlemex's products and services.";
    /// <summary>
    /// Short control names and purpose phrases. Calibrators lists three names in one
    /// comma-separated string, while Calibrator is the single generic name.
    /// </summary>
    public const string NegCtrl = "Negative Control";
    public const string Calibrator = "Calibrator";
    public const string Calibrators = "Calibrator A, Calibrator B, Calibrator C";
    public const string Ipc = "Interplate Control";
    public const string SampleCtrl = "Sample Control";
    /// <summary>
    /// ScOptional and ScUpToFour are longer wordings of SampleCtrl.
    /// </summary>
    public const string ScOptional = "Sample Control (optional, not included in the kit)";
    public const string ScUpToFour = "Sample Control. Up to four different types.";
    public const string Normalization = "Data normalization. Quality control of assays.";
    public const string Lod = "Calculation of limit of detection (LOD)";
    public const string QcAssays = "Quality control of assays. Not part of formal quality control: Assess intra- and inter-plate variation.";
    public const string NotPartOfQc = "Not part of formal quality control: Assess intra- and inter-plate variation.";
    /// <summary>
    /// From Ct to BelowLql, each description has the same name as an ArColumns heading, e.g. Ct
    /// pairs with "Ct" and LodNpx with "LODNPX".
    /// </summary>
    public const string Ct = "The raw Ct values from the analysis instrument. Presented for all datapoints where data is available from the instrument and the datapoint is not manually failed.";
    public const string Npx = "NPX is Lorlemex's relative protein quantification unit on log2 scale. Presented for all datapoints except those that receive a failed status in any of the QC steps. Data below limit of detection is presented.";
    public const string LodNpx = "The limit of detection for the assay and plate, in unit NPX. It is computed based on the data for Negative Controls.";
    /// <summary>
    /// Escaped quotes put "TRUE" and "FALSE" into the text literally; AboveUloq and BelowLql do the
    /// same.
    /// </summary>
    public const string BelowLod = "\"TRUE\" if the protein concentration is strictly below the limit of detection, \"FALSE\" otherwise.";
    /// <summary>
    /// The quoted labels PASS, MANUAL_FAIL, FAIL and WARN match Display names of QcStatus. Renaming
    /// a Display name leaves these sentences unchanged.
    /// </summary>
    public const string SampleQc1 = "Datapoints from samples that pass all sample QC criteria are represented by \"PASS\".";
    public const string SampleQc2 = "Datapoints from samples that are manually failed are represented by \"MANUAL_FAIL\".";
    public const string SampleQc3 = "Datapoints from samples that fail in any of the sample QC criteria are represented by \"FAIL\".";
    public const string SampleQc4 = "Datapoints from samples that get warning in any of the QC criteria are represented by \"WARN\".";
    public const string AssayQc1 = "Datapoints from assays that pass the assay QC criteria are represented by \"PASS\".";
    public const string AssayQc2 = "Datapoints from assays that are manually failed are represented by \"MANUAL_FAIL\".";
    public const string AssayQc3 = "Datapoints from assays that fail in any of the assay QC criteria are represented by \"FAIL\".";
    public const string AssayQc4 = "Datapoints from assays that get warning in assay QC are represented by \"WARN\".";
    /// <summary>
    /// "NA" matches the Display name of QcStatus.Na.
    /// </summary>
    public const string AssayQc5 = "Datapoints related to Internal Controls are represented by \"NA\".";
    public const string QuantifiedValue = "The quantified value is presented for all datapoints for which it can be calculated. Exception: Datapoints that receive a failed status in any of the QC steps do not have a quantified value.";
    public const string AboveUloq = "\"TRUE\" if the quantified value is strictly above the upper limit of quantification, \"FALSE\" otherwise.";
    public const string LodQuant = "The limit of detection on quantified scale. It is computed based on the data for Negative Controls. Note: The BelowLOD column described above applies both to NPX and the quantified scale.";
    /// <summary>
    /// Describes LQL as the larger of two limits; with an LLOQ of 1.2 and a LODQuant of 0.8, LQL is
    /// 1.2.
    /// </summary>
    public const string Lql = "LQL is the higher, i.e. the more conservative, value of either the Lower Limit Of Quantification (LLOQ) from the panel data file or the LODQuant value.";
    public const string BelowLql = "\"TRUE\" if the quantified value is strictly below the LQL, \"FALSE\" otherwise.";
    public const string Homepage = "www.lorlemex.example";
    /// <summary>
    /// Lines are separated by \r\n inside the string, so splitting on that sequence yields six
    /// lines.
    /// </summary>
    public const string CopyrightFooter1 = "© Lorlemex Proteomics AB, part of Thermo Fisher Scientific.\r\nLorlemex products and services are For Research Use Only. Not for use in diagnostic procedures.\r\nAll information in this document is subject to change without notice. This document is not intended to convey any warranties, representations and/or recommendations of any kind, unless such warranties, representations and/or recommendations are explicitly stated.\r\nLorlemex assumes no liability arising from a prospective reader’s actions based on this document.\r\nLORLEMEX, NPX, PEA, PROXIMITY EXTENSION, INSIGHT and the Lorlemex logotype are trademarks registered, or pending registration, by Lorlemex Proteomics AB. All third-party trademarks are the property of their respective owners.\r\nLorlemex products and assay methods are covered by several patents and patent applications https://www.lorlemex.example/patents/.";
}
