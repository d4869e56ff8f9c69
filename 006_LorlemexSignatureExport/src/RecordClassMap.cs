/*
 * Maps every exported RecordDto property to a CSV column for CsvHelper by giving each one a header
 * name. Numeric, enum-like and flag columns are routed through shared type converters. A subset of
 * 33 columns gets explicit positions 1 through 33 that fix their order in the file. An instance is
 * a ClassMap<RecordDto>, so it can be passed to IncludeAttribute or ExcludeAttribute in
 * ClassMapExtensions. Those methods mark members Ignore based on attributes on RecordDto, leaving
 * only the surviving mappings from this constructor in the output.
 */
using CsvHelper.Configuration;
using Lorlemex.Signature.Export.Dto;

// ReSharper disable RedundantSuppressNullableWarningExpression

namespace Lorlemex.Signature.Export;

/// <summary>
/// The map is sealed and has no state beyond what the base ClassMap collects. All of its
/// configuration happens in the constructor, so each new instance holds the full set of mappings
/// before any extension method prunes them.
/// </summary>
public sealed class RecordClassMap : ClassMap<RecordDto>
{
    /// <summary>
    /// Each Map call registers one member; Name sets the header text, and TypeConverter replaces
    /// CsvHelper's default conversion for that member. A header can differ from the property name,
    /// so renaming a property leaves the CSV unchanged, while editing a Name string changes the
    /// column that consumers see.
    /// </summary>
    public RecordClassMap()
    {
        // Declaration order here is not column order for members with Index. For example, SampleId
        // is declared first but sits at position 6, while Product, declared later, takes position
        // 1.
        Map(m => m.SampleId).Name("SampleID").Index(6);
        Map(m => m.SampleType).Name("SampleType").TypeConverter<SampleTypeConverter>().Index(7);
        Map(m => m.WellId).Name("WellID").Index(5);
        // Members without an Index call, such as this one, keep whatever position CsvHelper
        // assigns them rather than a fixed slot among 1 to 33.
        Map(m => m.Index).Name("Index");
        Map(m => m.PlateId).Name("PlateID").Index(4);
        Map(m => m.LorlemexId).Name("LorlemexID").Index(10);
        Map(m => m.UniProt).Name("UniProt").TypeConverter<CsvStringConverter>().Index(9);
        Map(m => m.Assay).Name("Assay").Index(8);
        // Index 29 places AssayType after SoftwareName (28), far from Assay (8), even though the
        // two are declared next to each other.
        Map(m => m.AssayType).Name("AssayType").TypeConverter<AssayTypeConverter>().Index(29);
        Map(m => m.AssayCategory).Name("AssayCategory").TypeConverter<AssayCategoryConverter>();
        Map(m => m.SequenceNumber).Name("SequenceNumber");
        Map(m => m.Panel).Name("Panel").Index(2);
        Map(m => m.PanelVersion).Name("PanelVersion").Index(3);
        // Product holds the lowest explicit position, 1; no member here is given index 0.
        Map(m => m.Product).Name("Product").TypeConverter<ProductTypeConverter>().Index(1);
        // Every decimal-valued column in this map goes through CustomDecimalConverter, so a change
        // to that converter alters the text of Ct, NPX, the limits, CVs and QC deviations
        // together.
        Map(m => m.Ct).Name("Ct").TypeConverter<CustomDecimalConverter>().Index(11);
        Map(m => m.RawDataFlag).Name("RawDataFlag").TypeConverter<RawDataFlagConverter>();
        Map(m => m.Instrument).Name("Instrument");
        Map(m => m.RunBarcode).Name("RunBarcode");
        Map(m => m.RunName).Name("RunName");
        Map(m => m.SoftwareVersion).Name("SoftwareVersion").Index(27);
        Map(m => m.SoftwareName).Name("SoftwareName").Index(28);
        Map(m => m.CtCap).Name("CtCap").TypeConverter<CustomDecimalConverter>();
        Map(m => m.LodNpx).Name("LODNPX").TypeConverter<CustomDecimalConverter>().Index(13);
        // BelowLOD, BelowLQL and AboveULOQ all share CapitalizeConverter, so their text stays
        // consistent with one another.
        Map(m => m.BelowLod).Name("BelowLOD").TypeConverter<CapitalizeConverter>().Index(14);
        Map(m => m.Npx).Name("NPX").TypeConverter<CustomDecimalConverter>().Index(12);
        Map(m => m.IpcNormalizedNpx).Name("IPCNormalizedNPX").TypeConverter<CustomDecimalConverter>().Index(30);
        Map(m => m.LodIpcNormalizedNpx).Name("LODIPCNormalizedNPX").TypeConverter<CustomDecimalConverter>().Index(31);
        Map(m => m.Normalization).Name("Normalization").Index(26);
        Map(m => m.MissingFreq).Name("MissingFreq").TypeConverter<CustomDecimalConverter>().Index(25);
        Map(m => m.SampleQc).Name("SampleQC").Index(23);
        Map(m => m.AssayQc).Name("AssayQC").Index(24);
        Map(m => m.RunQc).Name("RunQC");
        // The two QC deviation columns are declared in the order IncCtrl then DetCtrl, but their
        // indexes put DetCtrl at 32 before IncCtrl at 33.
        Map(m => m.QcDeviationIncCtrl).Name("QCDeviationIncCtrl").TypeConverter<CustomDecimalConverter>().Index(33);
        Map(m => m.QcDeviationDetCtrl).Name("QCDeviationDetCtrl").TypeConverter<CustomDecimalConverter>().Index(32);
        Map(m => m.dCt).Name("dCt").TypeConverter<CustomDecimalConverter>();
        Map(m => m.ddCt).Name("ddCt").TypeConverter<CustomDecimalConverter>();
        // The headers of these four MAD columns do not follow their property names; for example,
        // IncCtrlMadControlSamples is written under "RunMadIncCtrlStrip".
        Map(m => m.IncCtrlMadControlSamples).Name("RunMadIncCtrlStrip").TypeConverter<CustomDecimalConverter>();
        Map(m => m.DetCtrlMadControlSamples).Name("RunMadDetCtrlStrip").TypeConverter<CustomDecimalConverter>();
        Map(m => m.IncCtrlMadCustomerSamples).Name("RunMadIncSamples").TypeConverter<CustomDecimalConverter>();
        Map(m => m.DetCtrlMadCustomerSamples).Name("RunMadDetSamples").TypeConverter<CustomDecimalConverter>();
        // The count properties are written under "Flagged…" headers and with no converter, so
        // CsvHelper's default formatting applies to them.
        Map(m => m.WarnedOrFailedSampleCount).Name("FlaggedSampleCount");
        Map(m => m.WarnedOrFailedAssayCount).Name("FlaggedAssayCount");
        Map(m => m.DataPointQcFail).Name("DatapointQCFail");
        Map(m => m.AssayQcWarn).Name("AssayQCWarn");
        Map(m => m.AssayQcFail).Name("AssayQCFail");
        Map(m => m.SampleQcWarn).Name("SampleQCWarn");
        Map(m => m.SampleQcFail).Name("SampleQCFail");
        Map(m => m.RunQcWarn).Name("RunQCWarn");
        // Positions 15 through 22 hold the quantification columns, in this order: QuantifiedValue,
        // Unit, LODQuant, LLOQ, LQL, BelowLQL, ULOQ and AboveULOQ. That order is independent of
        // the order in which they are declared here.
        Map(m => m.QuantifiedValue).Name("QuantifiedValue").TypeConverter<CustomDecimalConverter>().Index(15);
        Map(m => m.AboveUloq).Name("AboveULOQ").TypeConverter<CapitalizeConverter>().Index(22);
        Map(m => m.Unit).Name("Unit").TypeConverter<CsvStringConverter>().Index(16);
        // The property LqlQuant is written as "LQL", and LloqQuant as "LLOQ", so searching for the
        // header will not find the property name.
        Map(m => m.LqlQuant).Name("LQL").TypeConverter<CustomDecimalConverter>().Index(19);
        Map(m => m.LodQuant).Name("LODQuant").TypeConverter<CustomDecimalConverter>().Index(17);
        Map(m => m.BelowLql).Name("BelowLQL").TypeConverter<CapitalizeConverter>().Index(20);
        Map(m => m.LloqQuant).Name("LLOQ").TypeConverter<CustomDecimalConverter>().Index(18);
        Map(m => m.UloqQuant).Name("ULOQ").TypeConverter<CustomDecimalConverter>().Index(21);
        Map(m => m.LloqNpx).Name("LLOQNPX").TypeConverter<CustomDecimalConverter>();
        Map(m => m.UloqNpx).Name("ULOQNPX").TypeConverter<CustomDecimalConverter>();
        // CtQc appears under the header "DataPointQC", which is distinct from the
        // "DatapointQCFail" column mapped from DataPointQcFail.
        Map(m => m.CtQc).Name("DataPointQC");
        Map(m => m.AccuracySampleControl1).Name("SampleControlAccuracy1").TypeConverter<CustomDecimalConverter>();
        Map(m => m.AccuracySampleControl2).Name("SampleControlAccuracy2").TypeConverter<CustomDecimalConverter>();
        Map(m => m.AccuracySampleControl3).Name("SampleControlAccuracy3").TypeConverter<CustomDecimalConverter>();
        Map(m => m.AccuracySampleControl4).Name("SampleControlAccuracy4").TypeConverter<CustomDecimalConverter>();
        Map(m => m.CvPlateControlA).Name("CvPlateControlA").TypeConverter<CustomDecimalConverter>();
        Map(m => m.CvPlateControlB).Name("CvPlateControlB").TypeConverter<CustomDecimalConverter>();
        Map(m => m.CvPlateControlC).Name("CvPlateControlC").TypeConverter<CustomDecimalConverter>();
        Map(m => m.CvSampleControl1).Name("SampleControlCV1").TypeConverter<CustomDecimalConverter>();
        Map(m => m.CvSampleControl2).Name("SampleControlCV2").TypeConverter<CustomDecimalConverter>();
        Map(m => m.CvSampleControl3).Name("SampleControlCV3").TypeConverter<CustomDecimalConverter>();
        Map(m => m.CvSampleControl4).Name("SampleControlCV4").TypeConverter<CustomDecimalConverter>();
        Map(m => m.PcNormNpx).Name("PcNormNpx").TypeConverter<CustomDecimalConverter>();
        Map(m => m.IntNormNpx).Name("IntNormNpx").TypeConverter<CustomDecimalConverter>();
        Map(m => m.LqlPcNormNpx).Name("LqlPcNormNpx").TypeConverter<CustomDecimalConverter>();
        Map(m => m.MissingFreqNoData).Name("MissingFreqNoData").TypeConverter<CustomDecimalConverter>();
        Map(m => m.MissingFreqOutsideLoq).Name("MissingFreqOutsideLoq").TypeConverter<CustomDecimalConverter>();
        Map(m => m.MissingFreqLoqUndefined).Name("MissingFreqLoqUndefined").TypeConverter<CustomDecimalConverter>();
        // This header spells the suffix "GtLOD" in capitals, whereas the next two count columns
        // use "GtLod"; header matching on read depends on the exact text.
        Map(m => m.NCat0Assays50PCtInLoq).Name("NCat0Assays50PCtInLoq").TypeConverter<CustomDecimalConverter>();
        Map(m => m.NCat0Assays75PCtGtLod).Name("NCat0Assays75PCtGtLOD").TypeConverter<CustomDecimalConverter>();
        Map(m => m.NCat0AssaysInLoq).Name("NCat0AssaysInLoq");
        Map(m => m.NCat0AssaysGtLod).Name("NCat0AssaysGtLod");
        Map(m => m.QcMedianDetCtrl).Name("QCMedianDetCtrl").TypeConverter<CustomDecimalConverter>();
        Map(m => m.QcMedianIncCtrl).Name("QCMedianIncCtrl").TypeConverter<CustomDecimalConverter>();
        // No column after this point has an explicit index, so the remaining assay, plate and
        // project metrics all take CsvHelper-assigned positions.
        Map(m => m.AssayIndex).Name("AssayIndex");
        Map(m => m.PanelShortName).Name("PanelShortName");
        Map(m => m.NCat0AssaysProjectPass).Name("NCat0AssaysProjectPass");
        Map(m => m.NCustomerSamplesProjectPass).Name("NCustomerSamplesProjectPass");
        Map(m => m.ExtensionCtrlCtRange).Name("ExtensionCtrlCtRange").TypeConverter<CustomDecimalConverter>();
        Map(m => m.IncubationCtrlCtRange).Name("IncubationCtrlCtRange").TypeConverter<CustomDecimalConverter>();
        Map(m => m.DetectionCtrlCtRange).Name("DetectionCtrlCtRange").TypeConverter<CustomDecimalConverter>();
        Map(m => m.IncubationCtrl2CtRange).Name("IncubationCtrl2CtRange").TypeConverter<CustomDecimalConverter>();
        Map(m => m.AverageIntraCvSc1Plate).Name("AverageIntraCvSc1Plate").TypeConverter<CustomDecimalConverter>();
        Map(m => m.AverageIntraCvSc2Plate).Name("AverageIntraCvSc2Plate").TypeConverter<CustomDecimalConverter>();
        Map(m => m.AverageIntraCvSc3Plate).Name("AverageIntraCvSc3Plate").TypeConverter<CustomDecimalConverter>();
        Map(m => m.AverageIntraCvSc4Plate).Name("AverageIntraCvSc4Plate").TypeConverter<CustomDecimalConverter>();
        // The ANOVA flag counts are written with default conversion, unlike the CV averages around
        // them, which use CustomDecimalConverter.
        Map(m => m.AnovaFlaggedRowCt).Name("AnovaFlaggedRowCt");
        Map(m => m.AnovaFlaggedColCt).Name("AnovaFlaggedColCt");
        Map(m => m.AnovaFlaggedRowNpx).Name("AnovaFlaggedRowNpx");
        Map(m => m.AnovaFlaggedColNpx).Name("AnovaFlaggedColNpx");
        Map(m => m.AnovaTotalColNpx).Name("AnovaTotalColNpx");
        Map(m => m.AverageInterCvSc1).Name("AverageInterCvSc1").TypeConverter<CustomDecimalConverter>();
        Map(m => m.AverageInterCvSc2).Name("AverageInterCvSc2").TypeConverter<CustomDecimalConverter>();
        Map(m => m.AverageInterCvSc3).Name("AverageInterCvSc3").TypeConverter<CustomDecimalConverter>();
        Map(m => m.AverageInterCvSc4).Name("AverageInterCvSc4").TypeConverter<CustomDecimalConverter>();
        Map(m => m.AverageIntraCvSc1Panel).Name("AverageIntraCvSc1Panel").TypeConverter<CustomDecimalConverter>();
        Map(m => m.AverageIntraCvSc2Panel).Name("AverageIntraCvSc2Panel").TypeConverter<CustomDecimalConverter>();
        Map(m => m.AverageIntraCvSc3Panel).Name("AverageIntraCvSc3Panel").TypeConverter<CustomDecimalConverter>();
        Map(m => m.AverageIntraCvSc4Panel).Name("AverageIntraCvSc4Panel").TypeConverter<CustomDecimalConverter>();
        // The project-level ANOVA counts mirror the run-level set above but add Plate variants and
        // carry a "Project" suffix in their headers.
        Map(m => m.AnovaFlaggedRowCtProject).Name("AnovaFlaggedRowCtProject");
        Map(m => m.AnovaFlaggedColCtProject).Name("AnovaFlaggedColCtProject");
        Map(m => m.AnovaFlaggedPlateCtProject).Name("AnovaFlaggedPlateCtProject");
        Map(m => m.AnovaFlaggedRowNpxProject).Name("AnovaFlaggedRowNpxProject");
        Map(m => m.AnovaFlaggedColNpxProject).Name("AnovaFlaggedColNpxProject");
        Map(m => m.AnovaFlaggedPlateNpxProject).Name("AnovaFlaggedPlateNpxProject");
        // This is the last mapping; any RecordDto property not mapped in this constructor is left
        // to CsvHelper's own handling of unmapped members.
        Map(m => m.AnovaTotalColNpxProject).Name("AnovaTotalColNpxProject");
    }
}
