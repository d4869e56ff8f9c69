/*
 * Builds one Plate per run unit by combining run-level metadata, a panel and a plate layout, then
 * fills it with Samples taken from the layout's wells. The public Into drives the flow: for each
 * kept well it maps the well index to the run unit's sample index and calls the private Sample
 * converter. That converter asks the RunUnit converter for the sample's data points, one per Ct
 * value.
 */
using System.Collections.Generic;
using System.Linq;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.domain.enumerations;
using Lorlemex.Signature.Import.Dto;

namespace Lorlemex.Signature.Core.Import;

public static class RunDtoConverter
{
    public static List<Plate> Into(
        this Run run,
        List<Panel> panels,
        List<PlateLayout> plateLayouts)
    {
        var plates = new List<Plate>();
        // The three-way Zip pairs run units, panels and layouts by position and stops at the
        // shortest sequence, so surplus items in any list yield no plate.
        foreach (var (runUnit, panel, plateLayout) in run.RunUnits.Zip(panels, plateLayouts))
        {
            var plate = new Plate
            {
                HasAllDatapoints = DataStatus.All,
                FluidigmFile = run.RunFile,
                ChipBarcode = run.ChipBarcode,
                PlateSplitType = runUnit.PlateSplitType,
                RunDate = run.RunDate,
                RunName = runUnit.Name,
                InstrumentName = run.InstrumentId,
                PlateId = plateLayout.PlateId,
                RerunOf = new RerunOf(string.Empty),
                IfcType = run.IfcType
            };

            plate.SetPanel(panel);

            foreach (var well in plateLayout.Wells)
            {
                // Wells whose sample lies on the other side for this split type are skipped, so
                // each plate holds only samples belonging to this run unit.
                if (well.IsSampleOnTheCorrectSide(runUnit.PlateSplitType))
                {
                    var sampleIndex = well.WellIndex.Into(runUnit.PlateSplitType);
                    var sample = well.Into(runUnit, sampleIndex, panel);
                    plate.Samples.Add(sample);
                }
            }

            plates.Add(plate);
        }

        return plates;
    }

    private static Sample Into(
        this Well well,
        RunUnit runUnit,
        SampleIndex sampleIndex,
        Panel panel)
    {
        // The RunUnit converter recomputes the sample index from the well index itself rather than
        // reusing sampleIndex.
        var dataPoints = runUnit.Into(well.WellIndex, panel);
        var sampleType= well.SampleType;
            
        var sample = new Sample(dataPoints)
        {
            SampleId = well.SampleId,
            WellIndex = well.WellIndex,
            IfcInlet = runUnit.Samples[sampleIndex].IfcInlet,
            IfcInletChipOrder = runUnit.Samples[sampleIndex].IfcInletChipOrder,
            Type = sampleType
        };

        return sample;
    }

    private static List<DataPoint> Into(this RunUnit runUnit, WellIndex wellIndex, Panel panel)
    {
        var sampleIndex = wellIndex.Into(runUnit.PlateSplitType);
        var sample = runUnit.Samples[sampleIndex];

        var dataPoints = new List<DataPoint>();
        // Ct values and quality results are paired by enumeration position, not by key. The
        // quality result's key is discarded, and only the Ct key selects the assay.
        foreach (var (ctKvp, qualityResultKvp) in sample.CtValues.Zip(sample.QualityResults))
        {
            var (assayIndex, ct) = ctKvp;
            var (_, qualityResult) = qualityResultKvp;

            dataPoints.Add(new DataPoint
            {
                Assay = panel.GetAssayByIndex(assayIndex.Value),
                CtRaw = ct.Value,
                QualityResult = qualityResult
            });
        }

        return dataPoints;
    }
}
