using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorlemex.Signature.Core.Calculations;

/// <summary>
/// Coefficients of variation for sample controls, within single plates (intra) and across plates
/// (inter).
/// </summary>
public static class CvCalculations
{
    /// <summary>
    /// Function translated from R-code in Q:/Technical_QC/RScripts/R_functions/CV_functions_Dataclass.R
    /// </summary>
    public static double CvNpx(List<double> values)
    {
        var stdv = Statistics.StdDev(values.ToArray());
        // NPX is on a log2 scale, so the spread is converted to natural log before the log-normal
        // CV formula.
        var log_stdv = Math.Log(2) * stdv;
        // CV% = 100 * sqrt(e^(s^2) - 1) with s = ln2 * SD. Example: SD 0.5 gives s ≈ 0.347 and CV
        // ≈ 35.7%.
        var res = 100 * Math.Sqrt(Math.Pow(Math.E, Math.Pow(log_stdv, 2)) - 1);
        return res;
    }

    /// <summary>
    /// Function translated from R-code in Q:/Technical_QC/RScripts/R_functions/CV_functions_Dataclass.R
    /// </summary>
    private static double CvQuant(List<double> values)
    {
        var stdv = Statistics.StdDev(values.ToArray());
        // Mean is NaN for fewer than two values, so the result is NaN as well.
        var mean = values.Count() > 1 ? values.Average() : double.NaN;
        var res = 100 * stdv / mean;
        return res;
    }

    /// <summary>
    /// Returns the inter_CV for every combination of:
    ///  - the assays matching the panelName and each of the 4 SampleControlTypes
    ///  - sample control samples fulfilling the conditions matching the panelName and sample control type
    /// Usage:
    /// To get the average for each assay, The samples should be filtered with count > 1, which is not done in this function
    /// To get the overall average inter-cv for each sample type, the inter-cv should be filtered with count > 1, which is not done in this function
    /// Function translated from R-code in Q:/Technical_QC/RScripts/R_functions/CV_functions_Dataclass.R
    /// </summary>
    /// <returns> Inter_CV List </returns>
    public static List<Cv> InterCv(List<Plate> plates, Panel panel)
    {
        var returnList = new List<Cv>();

        var validSampleControlTypes = ValidSampleControlTypes(panel);

        foreach (var assay in panel.Assays.Where(assay => !assay.InternalControl))
        {
            foreach (var scType in validSampleControlTypes)
            {
                var sc = assay.SampleControlContext.Get(scType); // Get sample Control
                // When the panel has no sample controls, every non-internal-control assay is still
                // evaluated for the Sample type.
                if (sc.Use || !panel.SampleControlsExist())
                {
                    var scPlateMeans = new List<double>();
                    // Each plate of this panel adds one mean NPX; plates without usable values
                    // give NaN and are dropped, so the CV is across plate means.
                    scPlateMeans.AddRange(plates
                        .Where(plate => plate.PanelId.Equals(panel.PanelId))
                        .Select(plate => PlateSampleControlAverage(plate, assay, scType))
                        .Where(scPlateMean => !double.IsNaN(scPlateMean)));

                    var interCvNpx = CvNpx(scPlateMeans);

                    var result = new Cv
                    {
                        LorlemexId = assay.LorlemexId,
                        SampleControlType = scType,
                        CvNpx = interCvNpx,
                        CvQuant = double.NaN
                    };

                    returnList.Add(result);
                }
            }
        }

        return returnList;
    }

    private static List<SampleControlType> ValidSampleControlTypes(Panel panel)
    {
        // Without sample controls only the Sample type is considered.
        return panel.SampleControlsExist()
            ? SampleControlTypes.All.ToList()
            : [SampleControlType.Sample];
    }

    private static double PlateSampleControlAverage(Plate plate, Assay assay, SampleControlType type)
    {
        var sampleControl = assay.SampleControlContext.Get(type);

        var samples = plate.Samples
            .Where(s => s.IsValid &&
                        SampleTypes.AllSampleControls.Contains(s.Type) &&
                        s.Type.ToSampleControlType().Equals(type)).ToList();

        // Datapoints with NaN NPX are left out; a plate with none left returns NaN, which callers
        // filter out.
        var vals = samples.Where(c => c.Type.ToSampleControlType() == sampleControl.Type)
            .SelectMany(smpl => smpl.GetAllDataPoints(false).Where(dp => dp.Assay.LorlemexId == assay.LorlemexId && !double.IsNaN(dp.NpxValue)))
            .Select(d => d.NpxValue).ToList();

        return vals.Count == 0 ? double.NaN : vals.Average();
    }

    private static List<Cv> PlateIntraCv(Plate plate)
    {
        var returnList = new List<Cv>();

        // ReSharper disable once UnusedVariable
        returnList.AddRange(plate.QcResult.SampleControlCv.Select(scIntraCvCv => new Cv
        {
            LorlemexId = scIntraCvCv.Key.Assay.LorlemexId,
            SampleControlType = scIntraCvCv.Key.SampleControlType,
            CvNpx = scIntraCvCv.Value,
            CvQuant = double.NaN
        }));

        return returnList;
    }

    public static Dictionary<SampleControlType, double> PlateIntraCvAverage(Plate plate)
    {
        var intraCv = PlateIntraCv(plate);
        return AverageCv(intraCv);
    }

    public static Dictionary<SampleControlType, double> PanelIntraCvAverage(List<Plate> plates, Panel panel)
    {
        var intraCv = new Dictionary<SampleControlType, List<double>>();
        var returnDict = new Dictionary<SampleControlType, double>();

        foreach (var sct in SampleControlTypes.All)
        {
            intraCv.Add(sct, []);
        }

        // Each plate contributes its per-type average once, so every plate weighs equally
        // regardless of assay count.
        foreach (var plate in plates.Where(p => p.PanelId.Equals(panel.PanelId)))
        {
            var cv = PlateIntraCvAverage(plate);

            foreach (var kvp in cv.Where(v => !double.IsNaN(v.Value)))
            {
                intraCv[kvp.Key].Add(kvp.Value);
            }
        }

        // Types with no non-NaN plate averages are left out of the result instead of being set to
        // NaN.
        foreach (var kvp in intraCv.Where(kvp => kvp.Value.Count > 0))
        {
            var averageScCv = kvp.Value.Average();
            returnDict.Add(kvp.Key, averageScCv);
        }

        return returnDict;
    }

    /// <summary>
    /// Calculates the average inputted Cv values for each SampleControlType by taking an average.
    /// Usage:
    /// To get the overall average interCv for each sample 
    /// type, the original interCv should be filtered with count > 1, which
    /// is not done in this function
    /// Function translated from R-code in Q:/Technical_QC/RScripts/R_functions/CV_functions_Dataclass.R
    /// </summary>
    public static Dictionary<SampleControlType, double> AverageCv(List<Cv> cvValues)
    {
        var returnDict = new Dictionary<SampleControlType, double>();

        foreach (var scType in SampleControlTypes.All) // SC types iteration
        {
            var values = cvValues.Where(v => v.SampleControlType.Equals(scType) && !double.IsNaN(v.CvNpx)).Select(v => v.CvNpx).ToList();
            // Types with no non-NaN CV are omitted, so callers must not assume every type is a
            // key.
            if (values.Count == 0)
            {
                continue;
            }

            var averageScCv = values.Average();
            returnDict.Add(scType, averageScCv);
        }

        return returnDict;
    }
}
