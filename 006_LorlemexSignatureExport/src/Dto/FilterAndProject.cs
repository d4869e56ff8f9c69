/*
 * Declares the row-filter attributes and the flat record type they work on. The four subclasses
 * Standard, Extended, Internal and QcSummary each override Filter to build a new RecordList from
 * the rows of the input that they keep. The same attribute classes are also placed on RecordDto
 * properties, so each property carries one marker for every variant it is tagged with. AbsQ and
 * RelQ add only markers and no filter. ColumnOrder assigns numeric column positions, and
 * Normalization holds fixed label strings.
 */
namespace Lorlemex.Signature.Export.Dto;

public class Standard : RecordAttribute
{
    public override RecordList Filter(RecordList data)
    {
        // Keeps only customer-facing rows: every listed control sample type and every non-result
        // assay type is dropped, and only categories 0 and 1 survive. The source list
        // is not modified; an empty input yields an empty list.
        var columns = data.Records
            .Where(r => r.SampleType != Common.SampleType.NegCtrl)
            .Where(r => !Common.SampleTypes.AllPlateControls.Contains(r.SampleType))
            .Where(r => r.AssayCategory == Common.AssayCategory.Category0 || r.AssayCategory == Common.AssayCategory.Category1)
            .Where(r => r.AssayType == Common.AssayType.Assay);
        // ToList runs the query once and copies the surviving references into a new list, so later
        // changes to data.Records don't alter the result. The RecordDto objects themselves are
        // shared, so editing a row through either list shows in both.
        return new RecordList { Records = columns.ToList() };
    }
}

/// <summary>
/// Keeps more rows than Standard. Plate controls and rows of any assay type stay, and only NegCtrl
/// rows and categories other than 0 and 1 are dropped. For example, a plate-control row in
/// Category1 survives here but is removed by Standard.
/// </summary>
public class Extended : RecordAttribute
{
    public override RecordList Filter(RecordList data)
    {
        // The two Where steps are independent, so their order does not change the result. A row
        // must pass both to be kept.
        var columns = data.Records
            .Where(r => r.SampleType != Common.SampleType.NegCtrl)
            .Where(r => r.AssayCategory == Common.AssayCategory.Category0 || r.AssayCategory == Common.AssayCategory.Category1);
        return new RecordList { Records = columns.ToList() };
    }
}

/// <summary>
/// Keeps exactly the same rows as Extended, because the predicates are identical. The two variants
/// differ only in which RecordDto properties carry their marker, and Internal marks far more of
/// them.
/// </summary>
public class Internal : RecordAttribute
{
    public override RecordList Filter(RecordList data)
    {
        var columns = data.Records
            .Where(r => r.SampleType != Common.SampleType.NegCtrl)
            .Where(r => r.AssayCategory == Common.AssayCategory.Category0 || r.AssayCategory == Common.AssayCategory.Category1);
        return new RecordList { Records = columns.ToList() };
    }
}

/// <summary>
/// The loosest filter. Only NegCtrl rows are removed, and every assay category and assay type
/// passes.
/// </summary>
public class QcSummary : RecordAttribute
{
    public override RecordList Filter(RecordList data)
    {
        var columns = data.Records
            .Where(r => r.SampleType != Common.SampleType.NegCtrl);
        return new RecordList { Records = columns.ToList() };
    }
}

/// Order of columns in csv output.
public enum ColumnOrder
{
    /// <summary>
    /// Values run from 1 to 33 with no gaps or repeats, so each listed column has a distinct
    /// one-based position. Inserting a column in the middle means renumbering every entry after it.
    /// </summary>
    Product = 1,
    Panel = 2,
    PanelVersion = 3,

    PlateId = 4,
    WellId = 5,
    SampleId = 6,
    SampleType = 7,

    Assay = 8,
    UniProt = 9,
    LorlemexId = 10,
    Ct = 11,
    Npx = 12,
    LodNpx = 13,
    BelowLod = 14,
    QuantifiedValue = 15,
    Unit = 16,
    LodQuant = 17,
    Lloq = 18,
    Lql = 19,
    BelowLql = 20,
    Uloq = 21,
    AboveUloq = 22,
    SampleQc = 23,
    AssayQc = 24,

    MissingFreq = 25,
    Normalization = 26,
    SoftwareVersion = 27,
    SoftwareName = 28,
    AssayType = 29,
    IpcNormalizedNpx = 30,
    LodIpcNormalizedNpx = 31,
    QcDeviationDetCtrl = 32,
    QcDeviationIncCtrl = 33
}

/// Constants for use in filters.
public static class Normalization
{
    /// <summary>
    /// Exact label texts. Because they are const, their values are copied into any compiled caller,
    /// so changing one takes effect in other assemblies only after those are rebuilt.
    /// </summary>
    public const string PlateControl = "Calibrator Normalized";
    public const string PlateControlT96 = "IPC Normalized";
    public const string Intensity = "Intensity Normalized (v.3)";
}

/// <summary>
/// Neither class overrides Filter, so they add no row selection here. AbsQ marks the quantity, unit
/// and limit columns, and RelQ marks the two IPC-normalized NPX columns.
/// </summary>
public class AbsQ : RecordAttribute;
public class RelQ : RecordAttribute;

/// <summary>
/// One row of output data, holding a sample and assay pair plus plate-, run- and project-level
/// figures repeated on each row. Properties with init can be set only while the object is being
/// created. Those with set can be changed later.
/// </summary>
public class RecordDto
{
    [Standard][Extended][Internal]
    public string SampleId { get; set; }

    [Standard][Extended][Internal]
    public Common.SampleType SampleType { get; set; }

    [Standard][Extended][Internal]
    public string WellId { get; init; }

    /// <summary>
    /// Marked Internal only, unlike ColumnMajorWellIndex further down, which carries no variant
    /// marker at all.
    /// </summary>
    [Internal]
    public int Index { get; init; }

    [Standard][Extended][Internal]
    public string PlateId { get; set; }

    [Standard][Extended][Internal]
    public string Assay { get; init; }

    [Standard][Extended][Internal]
    public string LorlemexId { get; init; }

    [Standard][Extended][Internal]
    public string UniProt { get; init; }

    [Internal]
    public int? SequenceNumber { get; init; }

    /// <summary>
    /// Standard has no marker here. After Standard's filter every remaining row has AssayType Assay
    /// anyway.
    /// </summary>
    [Extended][Internal]
    public Common.AssayType AssayType { get; set; }

    /// <summary>
    /// Every filter except QcSummary selects rows on this value, yet only Internal marks it as a
    /// column.
    /// </summary>
    [Internal]
    public Common.AssayCategory AssayCategory { get; set; }

    [Standard][Extended][Internal]
    public string Panel { get; init; }

    [Standard][Extended][Internal]
    public int PanelVersion { get; init; }

    [Standard][Extended][Internal]
    public Common.ProductType Product { get; init; }

    [Standard][Extended][Internal]
    public double Ct { get; init; }

    [Internal]
    public bool RawDataFlag { get; init; }

    [Internal]
    public string Instrument { get; init; }

    [Internal]
    public string RunBarcode { get; init; }

    [Internal]
    public string RunName { get; init; }

    [Standard][Extended][Internal]
    public string SoftwareVersion { get; init; }

    [Standard][Extended][Internal]
    public string SoftwareName { get; init; }

    [Internal]
    public double CtCap { get; init; }

    [Standard][Extended][Internal]
    public double LodNpx { get; init; }

    [Standard][Extended][Internal]
    public string BelowLod { get; init; }

    [Standard][Extended][Internal]
    public double Npx { get; init; }

    [Standard][Extended][Internal]
    public double MissingFreq { get; init; }

    [Standard][Extended][Internal]
    public string Normalization { get; init; }

    /// <summary>
    /// Carries RelQ as well as Extended and Internal, but not Standard.
    /// </summary>
    [Extended][Internal][RelQ]
    public double IpcNormalizedNpx { get; init; }

    [Extended][Internal][RelQ]
    public double LodIpcNormalizedNpx { get; init; }

    [Standard][Extended][Internal]
    public string SampleQc { get; init; }

    [Standard][Extended][Internal]
    public string AssayQc { get; init; }

    [Internal]
    public string RunQc { get; init; }

    [Extended][Internal]
    public double QcDeviationIncCtrl { get; init; }

    [Extended][Internal]
    public double QcDeviationDetCtrl { get; init; }

    [Internal]
    public double dCt { get; init; }

    [Internal]
    public double ddCt { get; init; }

    [Internal]
    public double IncCtrlMadControlSamples { get; init; }

    [Internal]
    public double DetCtrlMadControlSamples { get; init; }

    [Internal]
    public double IncCtrlMadCustomerSamples { get; init; }

    [Internal]
    public double DetCtrlMadCustomerSamples { get; init; }

    [Internal]
    public long DataPointQcFail { get; init; }

    [Internal]
    public long AssayQcWarn { get; init; }

    [Internal]
    public long AssayQcFail { get; init; }

    [Internal]
    public long SampleQcWarn { get; init; }

    [Internal]
    public long SampleQcFail { get; init; }

    [Internal]
    public long RunQcWarn { get; init; }

    /// <summary>
    /// The NPX-scale quantification limits carry AbsQ but appear only in Internal. The
    /// quantity-scale limits below are marked for all three variants.
    /// </summary>
    [Internal][AbsQ]
    public double LloqNpx { get; init; }

    [Internal][AbsQ]
    public double UloqNpx { get; init; }

    /// <summary>
    /// From here through UloqQuant, each property is marked AbsQ along with Standard, Extended and
    /// Internal.
    /// </summary>
    [Standard][Extended][Internal][AbsQ]
    public double QuantifiedValue { get; init; }

    [Standard][Extended][Internal][AbsQ]
    public string AboveUloq { get; init; }

    [Standard][Extended][Internal][AbsQ]
    public string Unit { get; init; }

    [Standard][Extended][Internal][AbsQ]
    public double LqlQuant { get; init; }

    [Standard][Extended][Internal][AbsQ]
    public double LodQuant { get; init; }

    [Standard][Extended][Internal][AbsQ]
    public string BelowLql { get; init; }

    [Standard][Extended][Internal][AbsQ]
    public double LloqQuant { get; init; }

    [Standard][Extended][Internal][AbsQ]
    public double UloqQuant { get; init; }

    [Internal]
    public string CtQc { get; init; }

    [Internal]
    public double AccuracySampleControl1 { get; init; }

    [Internal]
    public double AccuracySampleControl2 { get; init; }

    [Internal]
    public double AccuracySampleControl3 { get; init; }

    [Internal]
    public double AccuracySampleControl4 { get; init; }

    [Internal]
    public int WarnedOrFailedSampleCount { get; init; }

    [Internal]
    public int WarnedOrFailedAssayCount { get; init; }

    /// <summary>
    /// These three status texts carry no variant marker, unlike the numeric warn and fail counts
    /// above them.
    /// </summary>
    public string AssayQcStatusHuman { get; init; }
    public string RunQcStatusHuman { get; init; }
    public string SampleQcStatusFlagsHuman { get; init; }

    [Internal]
    public double CvPlateControlA { get; init; }

    [Internal]
    public double CvPlateControlB { get; init; }

    [Internal]
    public double CvPlateControlC { get; init; }

    [Internal]
    public double CvSampleControl1 { get; init; }

    [Internal]
    public double CvSampleControl2 { get; init; }

    [Internal]
    public double CvSampleControl3 { get; init; }

    [Internal]
    public double CvSampleControl4 { get; init; }

    [Internal]
    public double PcNormNpx { get; init; }

    [Internal]
    public double IntNormNpx { get; init; }

    [Internal]
    public double LqlPcNormNpx { get; init; }

    [Internal]
    public double MissingFreqNoData { get; init; }

    [Internal]
    public double MissingFreqOutsideLoq { get; init; }

    [Internal]
    public double MissingFreqLoqUndefined { get; init; }

    [Internal]
    public short AssayIndex { get; init; }

    /// <summary>
    /// Carries no variant marker, unlike Index.
    /// </summary>
    public int ColumnMajorWellIndex { get; init; }

    [Internal]
    public double NCat0Assays50PCtInLoq { get; init; }

    [Internal]
    public double NCat0Assays75PCtGtLod { get; init; }

    [Internal]
    public double NCat0AssaysInLoq { get; init; }

    [Internal]
    public double NCat0AssaysGtLod { get; init; }

    [Internal]
    public double QcMedianDetCtrl { get; init; }

    [Internal]
    public double QcMedianIncCtrl { get; init; }

    [Internal]
    public string PanelShortName { get; init; }

    [Internal]
    public int NCat0AssaysProjectPass { get; init; }

    [Internal]
    public int NCustomerSamplesProjectPass { get; init; }

    /// <summary>
    /// From here to the end, properties use set instead of init, so these plate and project
    /// statistics can be assigned after the row is built.
    /// </summary>
    [Internal]
    public double ExtensionCtrlCtRange { get; set; }

    [Internal]
    public double IncubationCtrlCtRange { get; set; }

    [Internal]
    public double DetectionCtrlCtRange { get; set; }

    [Internal]
    public double IncubationCtrl2CtRange { get; set; }

    [Internal]
    public double AverageIntraCvSc1Plate { get; set; }

    [Internal]
    public double AverageIntraCvSc2Plate { get; set; }

    [Internal]
    public double AverageIntraCvSc3Plate { get; set; }

    [Internal]
    public double AverageIntraCvSc4Plate { get; set; }

    [Internal]
    public int AnovaFlaggedRowCt { get; set; }

    [Internal]
    public int AnovaFlaggedColCt { get; set; }

    [Internal]
    public int AnovaFlaggedRowNpx { get; set; }

    [Internal]
    public int AnovaFlaggedColNpx { get; set; }

    [Internal]
    public int AnovaTotalColNpx { get; set; }

    [Internal]
    public double AverageInterCvSc1 { get; set; }

    [Internal]
    public double AverageInterCvSc2 { get; set; }

    [Internal]
    public double AverageInterCvSc3 { get; set; }

    [Internal]
    public double AverageInterCvSc4 { get; set; }

    [Internal]
    public double AverageIntraCvSc1Panel { get; set; }

    [Internal]
    public double AverageIntraCvSc2Panel { get; set; }

    [Internal]
    public double AverageIntraCvSc3Panel { get; set; }

    [Internal]
    public double AverageIntraCvSc4Panel { get; set; }

    /// <summary>
    /// Same ANOVA counts as the unsuffixed ones above, with added plate-level flag counts for Ct
    /// and NPX.
    /// </summary>
    [Internal]
    public int AnovaFlaggedRowCtProject { get; set; }

    [Internal]
    public int AnovaFlaggedColCtProject { get; set; }

    [Internal]
    public int AnovaFlaggedPlateCtProject { get; set; }

    [Internal]
    public int AnovaFlaggedRowNpxProject { get; set; }

    [Internal]
    public int AnovaFlaggedColNpxProject { get; set; }

    [Internal]
    public int AnovaFlaggedPlateNpxProject { get; set; }

    [Internal]
    public int AnovaTotalColNpxProject { get; set; }
}

public class RecordList
{
    /// <summary>
    /// Every Filter reads this list directly. A RecordList created without Records leaves it null,
    /// and Enumerable.Where then throws ArgumentNullException. An empty list filters to an empty
    /// list.
    /// </summary>
    public List<RecordDto> Records { get; init; }
}
