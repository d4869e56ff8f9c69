/*
 * Summarizes a project's plates into progress and panel, plate and run counts.
 */
using System;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Core.Interface;
using System.Linq;

namespace Lorlemex.Signature.Desktop.Models;

public class ProjectStatusDto
{
    public int Progress { get; }
    public int PanelCount { get; }
    public int PlateCount { get; }
    public int RunCount { get; }

    /// <summary>
    /// Get the status from the project.
    /// </summary>
    public ProjectStatusDto(IProject project)
    {
        var plates = project.GetPlates(PlateFilter.All).ToList();
        var count = plates.Count;
        // Progress is the floored percentage of QC-reviewed plate entries, e.g. 2 of 3 gives 66;
        // no plates gives 0 instead of dividing by zero.
        Progress = count > 0 ? (int)Math.Floor((double)plates.Count(x => x.QcReviewComplete) / count * 100) : 0;
        PanelCount = plates.Select(x => x.PanelId).Distinct().Count();
        PlateCount = plates.Select(p => p.PlateId).Distinct().Count();
        // RunCount counts every entry while PlateCount counts distinct plate ids, so one plate run
        // twice gives 2 runs and 1 plate.
        RunCount = plates.Count;
    }
}
