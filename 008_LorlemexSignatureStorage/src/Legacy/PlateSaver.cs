/*
 * Declares enumerations for plate type, quality result, product type, custom value kind and
 * exception kind, plus two internal ones for normalisation method and data display option. The
 * DataAnnotations Display attributes give every plate type and product type member a display name
 * equal to its identifier.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorlemex.Signature.Storage.Legacy;

internal enum NormalisationMethod {
    None,
    IPCNormalised,
    IntensityNormalised,
    ControlNormalised,
    Mixed,
    SampleIntensityNormalized,
    CalibratorNormalized
}

internal enum DataDisplayOption
{
    ActualValue,
    LOD,
    NaN,
}

/// <summary>
/// The members take default numbers in declaration order, so WellPlate48 is 3 and Unknown is 4.
/// Reordering the members changes these numbers.
/// </summary>
public enum PlateType
{
    [Display(Name = "WellPlate96")] WellPlate96,

    [Display(Name = "WellPlate192")] WellPlate192,

    [Display(Name = "WellPlate384")] WellPlate384,

    [Display(Name = "WellPlate48")] WellPlate48,
    [Display(Name = "Unknown")] Unknown
}

public enum QualityResult
{
    Pass,
    Flag,
    Fail
}

/// <summary>
/// By declaration order, None is 0 and FlexFootprint is 5.
/// </summary>
public enum ProductType
{
    [Display(Name = "None")] None,

    [Display(Name = "Target96")] Target96,

    [Display(Name = "Target48")] Target48,

    [Display(Name = "Focus")] Focus,

    [Display(Name = "Flex")] Flex,

    [Display(Name = "FlexFootprint")] FlexFootprint,
}

public enum CustomValue
{
    Double,
    Float,
    Int,
    String
}

public enum LorlemexExceptionType
{
    CouldNotLoadPanelError,
    IdentifyPanelError,
    IdentifyAssayError,
    ExtCtrlMissingError,
    ControlMissingError,
    SampleNotFoundError,
    PanelMissingError,
    PluginError,
    ExportError,
    UnsupportedInput,
    MissingSampleControlfile,
    NoValidPanelTypeIsProvided,
    FailedLoadingPlate,
    NotSupportedProjectFileExtension,
    MultiplePanelsNotAllowed
}
