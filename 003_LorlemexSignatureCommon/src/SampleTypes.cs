namespace Lorlemex.Signature.Common;

/// <summary>The groups of control sample types, and the sample type each control role has for a product.</summary>
public static class SampleTypes
{
    public static readonly IReadOnlyList<SampleType> AllSampleControls =
        [SampleType.Control, SampleType.Control1, SampleType.Control2, SampleType.Control3, SampleType.Control4];

    public static readonly IReadOnlyList<SampleType> AllPlateControls =
        [SampleType.Calibrator, SampleType.CalibratorA, SampleType.CalibratorB, SampleType.CalibratorC, SampleType.Ipc];

    /// <summary>Controls made from material outside the assay: the sample controls and plate controls.</summary>
    public static readonly IReadOnlyList<SampleType> AllExternalControls = [.. AllSampleControls, .. AllPlateControls];

    public static SampleType FromSampleControlType(SampleControlType type, ProductType productType)
        => productType.AllValidSampleControls().First(s => s.ToSampleControlType() == type);

    public static SampleType FromNormalizerType(NormalizerType type, ProductType productType)
        => productType.AllValidPlateControls().First(s => s.ToNormalizerType() == type);
}

public static class SampleControlTypes
{
    public static readonly IReadOnlyList<SampleControlType> All = Enum.GetValues<SampleControlType>();
}

public static class NormalizerTypes
{
    public static readonly IReadOnlyList<NormalizerType> All = Enum.GetValues<NormalizerType>();
}
