namespace Lorlemex.Signature.Desktop.Enums;

public enum OverlayView
{
    None,
    EmptyOverlay,
    ProgressBar,
    ProgressBarIndeterminate,
    ImportRunData,
    SetProjectVersion,
    AnalysisReportInput,
    SampleQcStatus,
}
