/*
 * Holds the data for an analysis report: top-level project, contact and branding fields, plus
 * per-panel lists of QC counts, CV values, detection counts and observed deviations. Every type is
 * a plain container with no logic. Values are set at creation through init accessors, or through
 * the constructor for ExternalControl, and the properties cannot be reassigned afterwards.
 */
using System.Collections.Generic;
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Export.Dto;

public class AnalysisReport
{
    public ProductType ProductType { get; init; }
    public NormalizationType NormalizationType { get; init; }
    public IList<ProjectInfo> ProjectInfoList { get; init; }
    public IList<ExternalControl> ExternalControlList { get; init; }
    public IList<SampleQc> SampleQcList { get; init; }
    public IList<AssayQc> AssayQcList { get; init; }
    public IList<CvListItem> CvList { get; init; }
    public IList<ProteinsAboveLod> ProteinsAboveLodList { get; init; }
    public IList<ProteinsWithinLoq> ProteinsWithinLoqList { get; init; }
    public IList<WarnedSample> WarnedSampleList { get; init; }
    public IList<ObservedDeviationSample> ObservedDeviationSampleList { get; init; }
    public IList<ObservedDeviationAssay> ObservedDeviationAssayList { get; init; }
    public IList<ObservedDeviationDatapoint> ObservedDeviationDatapointList { get; init; }
    /// <summary>
    /// Each panel appears as a pair of its PanelId and its display name.
    /// </summary>
    public IList<(PanelId id, string name)> Panels { get; init; }
    public string ProjectName { get; init; }

    public string ApplicationVersion { get; init; }
    public string CompanyName { get; init; }
    public string CompanyLogoFilePath { get; init; }
    public string BdmName { get; init; }
    public string BdmEmail { get; init; }
    public string AnalysisLabName { get; init; }
    public string AnalysisLabEmail { get; init; }
    public string CustomerName { get; init; }
    public string CustomerEmail { get; init; }
    public string SampleMatrix { get; init; }
    public IList<string> Comments { get; init; }
}

public class ProjectInfo
{
    public string PanelName { get; init; }
    public int NumberOfSamples { get; init; }
    public string NormalizationMethod { get; init; }
}

/// <summary>
/// The only type here that is built by a constructor; all three values, including the replicates,
/// are kept as strings.
/// </summary>
public class ExternalControl
{
    public ExternalControl(string name, string purpose, string replicates)
    {
        Name = name;
        Purpose = purpose;
        Replicates = replicates;
    }

    public string Name { get; }
    public string Purpose { get; }
    public string Replicates { get; }
}

/// <summary>
/// Valid and total counts are kept apart, so ratios such as 88 / 90 are left to whatever reads the
/// report.
/// </summary>
public class SampleQc
{
    public string PanelName { get; init; }
    public int ValidSampleCount { get; init; }
    public int TotalSampleCount { get; init; }
}

public class AssayQc
{
    public string PanelName { get; init; }
    public string PlateId { get; init; }
    public int ValidAssayCount { get; init; }
    public int TotalAssayCount { get; init; }
}

public class CvListItem
{
    public string PanelName { get; init; }
    public string SampleControlName { get; init; }
    /// <summary>
    /// Both CV values are plain doubles, with no unit or rounding fixed here.
    /// </summary>
    public double InterCv { get; init; }
    public double IntraCv { get; init; }
}

public class ProteinsAboveLod
{
    public string PanelName { get; init; }
    public double ValidProteinCount { get; init; }
    public int TotalProteinCount { get; init; }
}

public class ProteinsWithinLoq
{
    public string PanelName { get; init; }
    public double ValidProteinCount { get; init; }
    public int TotalProteinCount { get; init; }
}

public class WarnedSample
{
    public string SampleId { get; init; }
    /// <summary>
    /// One entry per sample, carrying every PanelId it is listed under.
    /// </summary>
    public List<PanelId> PanelIds { get; init; }
}

public class ObservedDeviationSample
{
    public string SampleId { get; init; }
    public string PlateId { get; init; }
    public string PanelShortName { get; init; }
    public string FailedReason { get; init; }
}

/// <summary>
/// Deviation entries come at three levels (sample, assay and single datapoint), each named by IDs
/// or short names plus a free-text reason.
/// </summary>
public class ObservedDeviationAssay
{
    public string AssayShortName { get; init; }
    public string PlateId { get; init; }
    public string PanelShortName { get; init; }
    public string Reason { get; init; }
}

public class ObservedDeviationDatapoint
{
    public string SampleId { get; init; }
    public string AssayShortName { get; init; }
    public string PlateId { get; init; }
    public string FailedReason { get; init; }
}
