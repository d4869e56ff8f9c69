/*
 * Describes a stored plate: its run unit id, plate and QC details, checksums, run metadata, manual
 * QC state, IFC type, data status and the samples with their datapoints. The required members must
 * be set in every object initializer. Checksums, RunMetadata and Samples start as new objects, so
 * a freshly built plate has none of them null.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.enumerations;
using Lorlemex.Signature.Common.DataModel;

namespace Lorlemex.Signature.Storage.Dto;

public class Plate
{
    public RunUnitId Id { get; set; }
    public required PlateInformation PlateInformation { get; set; }
    public required PlateQcInformation PlateQcInformation { get; set; }
    /// <summary>
    /// Both checksum strings start empty until a value is assigned.
    /// </summary>
    public Checksums Checksums { get; set; } = new();
    public RunMetadata RunMetadata { get; set; } = new();
    public required ManualQcState ManualQcState { get; set; }
    public IfcType IfcType { get; set; }
    /// <summary>
    /// This is a DataStatus value, not a bool; SetDataStatus in PlateDtoExtension sets it to All,
    /// Partial or Unknown by comparing the plate's total datapoint count with the full count for
    /// the panel's product type.
    /// </summary>
    public DataStatus HasAllDatapoints { get; set; }
    public List<Sample> Samples { get; set; } = new();
}

public class Checksums
{
    public string AmplificationCurves { get; set; } = "";
    public string RawProbeFam { get; set; } = "";
}

public class PlateInformation
{
    public required PanelId PanelId { get; set; }
    public string PanelLotId { get; set; } = "";
    public PlateId PlateId { get; set; }
    public RerunOf RerunOf { get; init; }
    public PlateSplitType PlateSplitType { get; init; }
    public string FluidigmFile { get; init; } = "";
}

public class PlateQcInformation
{
    public bool UserExcluded { get; set; }
    public string UserExcludedReason { get; set; } = "";
    public bool QcReviewComplete { get; set; }
    public string QcReviewCompletedBy { get; set; } = "";
    public string ReviewComments { get; set; } = "";
}

public class RunMetadata
{
    /// <summary>
    /// The default is the UTC time at which the object is built, so metadata created without a run
    /// date carries its creation time.
    /// </summary>
    public DateTime RunDate { get; set; } = DateTime.UtcNow;
    public string ChipBarcode { get; set; } = "";
    public string RunName { get; set; } = "";
    public string InstrumentName { get; set; } = "";
    public string User { get; set; } = "";
}

public class Sample
{
    public SampleId SampleId { get; set; }
    public SampleType SampleType { get; set; }
    public WellIndex WellIndex { get; set; }
    public IfcInlet? IfcInlet { get; set; }
    public IfcInlet? IfcInletChipOrder { get; set; }
    public string FailedReason { get; set; }
    public List<Datapoint> DataPoints { get; set; } = new();
}

public class Datapoint
{
    public int OAFDatapointIndex { get; set; }
    /// <summary>
    /// This is a plain int, while the curve DTOs use the AssayIndex type.
    /// </summary>
    public int AssayIndex { get; set; }
    public LorlemexId LorlemexId { get; set; }
    public double CtRaw { get; set; }
    public QualityResult QualityResult { get; set; }
    public string FailedReason { get; set; }
}
