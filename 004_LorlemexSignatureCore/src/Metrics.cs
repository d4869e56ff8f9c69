/*
 * Computes summary metrics for panels and plates and stores them in the project's PanelMetrics and
 * PlateMetrics dictionaries, overwriting any earlier entry for the same key. Panel metrics use
 * only the panel's plates that the user has not excluded. They combine significance counts from
 * plate, row and column ANOVA on both Ct and NPX values with CV, missing-frequency and above-LOD
 * figures. Plate metrics are built from one plate and its selected panel: sample and assay counts,
 * row and column ANOVA, internal control ranges and intra-plate CV.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.domain.enumerations;
using Lorlemex.Signature.Core.Calculations;
using Lorlemex.Signature.Core.DataModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lorlemex.Signature.Core
{
    public static class Metrics
    {
        public static void UpdateProjectMetrics(this Project project, IEnumerable<Panel> panels,
            IEnumerable<Plate> plates)
        {
            // Panel entries are written before plate entries, and a plate entry is computed for
            // every plate passed in, whether or not the user excluded it.
            foreach (var panel in panels) project.UpdatePanelMetrics(panel.PanelId);

            foreach (var plate in plates) project.UpdatePlateMetrics(plate);
        }

        public static void UpdatePlateMetrics(this Project project, Plate plate)
        {
            var panel = project.GetSelectedPanel(plate.PanelId);
            project.PlateMetrics[plate.Id] = GetPlateMetrics(plate, panel);
        }

        private static void UpdatePanelMetrics(this Project project, PanelId panelId)
        {
            project.PanelMetrics[panelId] = GetPanelMetrics(project, panelId);
        }

        private static PanelMetrics GetPanelMetrics(this Project project, PanelId panelId)
        {
            // User-excluded plates are left out here, so they add nothing to any panel-level
            // count, CV or ANOVA.
            var includedPlates = project.Plates.Where(p => p.PanelId == panelId && !p.UserExcluded).ToList();
            var panel = project.GetSelectedPanel(panelId);
            return GetPanelMetrics(panel, includedPlates, project);
        }


        private static PanelMetrics GetPanelMetrics(Panel panel, List<Plate> plates, Project project)
        {
            // Each call yields three counts over the panel's non-control assays: how many reached
            // p < 0.05 across plates, across well rows and across well columns.
            CalculateAnova(DisplayType.CtValue, plates, panel, out var plateAnovaCt, out var rowAnovaCt,
                out var colAnovaCt);
            CalculateAnova(DisplayType.NpxValue, plates, panel, out var plateAnovaNpx, out var rowAnovaNpx,
                out var colAnovaNpx);

            var interCvs = CvCalculations.InterCv(plates, panel);
            var missingFrequencies = project.CalculateMissingFrequency(panel.PanelId);
            var fractionAboveLod = project.CalculateFractionsAboveLod(panel.PanelId);
            

            // Sample counts include only SampleType.Sample entries. NumberOfValidAssays is summed
            // per plate, so an assay passing on three plates counts three times.
            var panelMetrics = new PanelMetrics
            {
                NumberOfPlates = plates.Count,
                NumberOfCustomerSamples =
                    plates.Sum(p => p.Samples.Count(s => s.Type == SampleType.Sample)),
                InterCv = interCvs,
                NumberOfValidCustomerSamples = plates.Sum(p =>
                    p.Samples.Count(s => s.Type == SampleType.Sample && s.IsValid)),
                AverageInterCv = CvCalculations.AverageCv(interCvs),
                AverageIntraCv = CvCalculations.PanelIntraCvAverage(plates, panel),
                PlateAnovaCt = plateAnovaCt,
                RowAnovaCt = rowAnovaCt,
                ColumnAnovaCt = colAnovaCt,
                PlateAnovaNpx = plateAnovaNpx,
                RowAnovaNpx = rowAnovaNpx,
                ColumnAnovaNpx = colAnovaNpx,
                MissingFrequencies = missingFrequencies,
                ProteinsWithinLoq = missingFrequencies.DetectedWithinLoq(),
                ProteinsAboveLod = fractionAboveLod.DetectedAboveLod(),
                NumberOfValidAssays = plates.Sum(plate => panel.Assays
                    .Count(assay =>
                        plate.QcResult.AssayQcWarn.GetValueOrDefault(assay.LorlemexId) == AssayQcWarn.Pass &&
                        plate.QcResult.AssayQcFail.GetValueOrDefault(assay.LorlemexId) == AssayQcFail.Pass)),
                NumberOfWarnedOrFailedCustomerSamples = plates.Sum(plate => plate.QcResult.WarnedOrFailedSampleCount),
            };
            return panelMetrics;
        }

        private static PlateMetrics GetPlateMetrics(Plate plate, Panel panel)
        {
            // NumberOfAssays counts only non-control assays, while NumberOfValidAssays checks
            // every panel assay against this plate's warn and fail results, and both must be Pass.
            var plateMetrics = new PlateMetrics
            {
                NumberOfCustomerSamples = plate.Samples.Count(s => s.Type == SampleType.Sample),
                NumberOfValidCustomerSamples =
                    plate.Samples.Count(s => s.Type == SampleType.Sample && s.IsValid),
                NumberOfWarnedOrFailedCustomerSamples = plate.QcResult.WarnedOrFailedSampleCount,
                NumberOfAssays = panel.Assays.Count(assay => !assay.InternalControl),
                NumberOfValidAssays = panel.Assays.Count(assay =>
                    plate.QcResult.AssayQcWarn.GetValueOrDefault(assay.LorlemexId) == AssayQcWarn.Pass &&
                    plate.QcResult.AssayQcFail.GetValueOrDefault(assay.LorlemexId) == AssayQcFail.Pass),
                ColumnAnovaCt = plate.CalculateColumnAnova(DisplayType.CtValue),
                RowAnovaCt = plate.CalculateRowAnova(DisplayType.CtValue),
                ColumnAnovaNpx = plate.CalculateColumnAnova(DisplayType.NpxValue),
                RowAnovaNpx = plate.CalculateRowAnova(DisplayType.NpxValue),
                InternalControlCtRanges = SetInternalControlCtRanges(plate, panel),
                AverageIntraCv = CvCalculations.PlateIntraCvAverage(plate)
            };

            return plateMetrics;
        }

        /// <summary>
        /// One entry per internal control assay; a duplicate LorlemexId among controls makes
        /// ToDictionary throw.
        /// </summary>
        private static Dictionary<LorlemexId, InternalControlRange> SetInternalControlCtRanges(Plate plate, Panel panel)
        {
            var controlAssays = panel.Assays
                .Where(a => a.InternalControl)
                .Select(a => a.LorlemexId);
            return controlAssays.ToDictionary(lorlemexId => lorlemexId, lorlemexId => new InternalControlRange(lorlemexId, plate));
        }

        /// <summary>
        /// Runs the three tests for each non-control assay in parallel. TotalAssays counts every
        /// assay visited, and AssayCount counts only those whose p-value is a number below 0.05.
        /// </summary>
        private static void CalculateAnova(DisplayType dt, List<Plate> plates, Panel panel,
        out AnovaResult plateAnovaResOut, out AnovaResult rowAnovaResOut, out AnovaResult colAnovaResOut)
        {
            // Results are built in locals and copied to the out parameters at the end because out
            // parameters cannot be used inside the lambda.
            AnovaResult plateAnovaRes = new AnovaResult(),
                rowAnovaRes = new AnovaResult(),
                colAnovaRes = new AnovaResult();
            var lockObj = new object();
            Parallel.ForEach(panel.Assays.Where(ass => !ass.InternalControl), assay =>
            {
                // The counters are shared across parallel iterations, so every increment takes the
                // same lock.
                lock (lockObj)
                {
                    plateAnovaRes.TotalAssays++;
                    rowAnovaRes.TotalAssays++;
                    colAnovaRes.TotalAssays++;
                }

                // Each test has its own try block, so an exception in one still lets the other two
                // run. An assay whose test throws stays in TotalAssays but is never added to that
                // AssayCount.
                try
                {
                    var plateAnova = Statistics.PlateAnova(plates, assay, dt);
                    // NaN, returned when no group has data, is not counted as significant.
                    if (!double.IsNaN(plateAnova) && plateAnova < 0.05)
                        lock (lockObj)
                        {
                            plateAnovaRes.AssayCount += 1;
                        }
                }
                catch
                {
                }

                try
                {
                    var rowAnova = Statistics.Anova(plates, assay, AnovaType.Row, dt);
                    if (!double.IsNaN(rowAnova) && rowAnova < 0.05)
                        lock (lockObj)
                        {
                            rowAnovaRes.AssayCount += 1;
                        }
                }
                catch
                {
                }
                try
                {
                    var colAnova = Statistics.Anova(plates, assay, AnovaType.Column, dt);
                    if (!double.IsNaN(colAnova) && colAnova < 0.05)
                        lock (lockObj)
                        {
                            colAnovaRes.AssayCount += 1;
                        }
                }
                catch
                {
                }
            });
            plateAnovaResOut = plateAnovaRes;
            rowAnovaResOut = rowAnovaRes;
            colAnovaResOut = colAnovaRes;
        }
    }
}
