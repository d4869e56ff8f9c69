namespace Lorlemex.Signature.Core.Calculations;

/// <summary>
/// Runs the QC and normalization of plates in their required order and updates the metrics the
/// views and exports read.
/// </summary>
public static class Normalizations
{
    public static void NormalizeProject(Project project)
    {
        foreach (var plate in project.Plates)
        {
            Normalize(project, plate);
        }

        project.UpdateProjectMetrics(project.GetAllUsedPanelsInProject(), project.Plates);
    }

    public static void NormalizePlate(Project project, Plate plate)
    {
        Normalize(project, plate);
        project.UpdateProjectMetrics([project.GetSelectedPanel(plate.PanelId)], [plate]);
    }

    /// <summary>
    /// The data point QC of ManualQc comes first because the pre-normalization QC reads it, and
    /// the sample, assay and run QC need the normalized values.
    /// </summary>
    private static void Normalize(Project project, Plate plate)
    {
        plate.SetPanel(project.GetSelectedPanel(plate.PanelId));
        plate.ManualQc(null!);
        plate.CalculatePreNormalizationQc();
        plate.CalculatePcNormalization();
        plate.CalculateIntensityNormalization(project.NormalizationMethod);
        plate.CalculateQc();
        plate.CalculateLod();
    }
}
