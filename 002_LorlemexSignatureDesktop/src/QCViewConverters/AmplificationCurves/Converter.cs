/*
 * Builds the spreadsheet shown in the amplification curves QC view from a list of plates and
 * assays. ToSpreadsheet walks every used sample of every plate and produces a plate header, a
 * sample header and a row of data points for each sample. Column headers come from
 * ToAssayHeaderModel, which uses the first plate's QC state. ToRowIds and ToLorlemexIds turn
 * selected headers back into plate, well and assay keys.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Core.Interface;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Desktop.Models.AmplificationCurves;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Extensions;

namespace Lorlemex.Signature.Desktop.QCViewConverters.AmplificationCurves;

public static class Converter
{
    public static Spreadsheet ToSpreadsheet(this List<Plate> plates, List<Assay> assays, SelectionType selectionType)
    {
        // An empty plate list returns an empty spreadsheet early, which also keeps plates.First()
        // below from throwing.
        if (plates.Count == 0)
        {
            return Spreadsheet.Empty();
        }

        var plateHeaders = new List<PlateHeader>();
        var rows = new List<RowModel>();
        var rowHeaders = new List<SampleHeaderModel>();
        List<AssayHeaderModel> columnHeaders;

        foreach (var plate in plates)
        {
            // Manual QC state and QC result are read once per plate and reused for all of its
            // samples.
            Lorlemex.Signature.Common.DataModel.ManualQcState manualQcState = plate.GetManualQcState(true);
            var qcResult = plate.QcResult;
            foreach (var sample in plate.SortByColumn())
            {
                // Unused wells get no header or row at all.
                if (sample.Type == SampleType.NotUsed)
                {
                    continue;
                }
                var plateHeader = sample.ToPlateHeader(plate.PlateId);

                // A sample counts as warned or failed only when the QC value cast to int is above
                // 1; auto failure is cleared when a manual failure exists, so the header shows one
                // failure kind.
                bool isSampleWarned = (int)qcResult.SampleQcWarn[sample] > 1;
                bool isSampleManuallyFailed = manualQcState.IsSampleFailed(sample.WellIndex);
                bool isSampleAutoFailed = (int)qcResult.SampleQcFail[sample] > 1 && !isSampleManuallyFailed;

                var sampleHeader = new SampleHeaderModel
                {
                    SampleName = sample.SampleId.Value,
                    SampleType = sample.Type,
                    IsAutoFailed = isSampleAutoFailed,
                    IsManualFailed = isSampleManuallyFailed,
                    IsWarned = isSampleWarned,
                    RowId = new RowId()
                    {
                        PlateId = plate.PlateId,
                        WellIndex = sample.WellIndex
                    },
                    IndexType = sample.GetIndexType()
                };
                // One model per data point, each keyed by assay id plus the plate and well of its
                // sample; out-of-bounds is always false here.
                var dataPoints = new List<DataPointModel>();
                foreach (var dp in sample.GetAllDataPoints(false))
                {
                    bool isManualFailed = manualQcState.IsDataPointFailed(sample.WellIndex, dp.Assay.LorlemexId);
                    bool isAutoFailed = dp.IsAutoFailed();
                    bool isMissing = dp.IsMissing();

                    var model = new DataPointModel()
                    {
                        Data = dp.CtToDisplay(),
                        IsManualFailed = isManualFailed,
                        IsAutoFailed = isAutoFailed,
                        IsMissing = isMissing,
                        IsOutOfBounds = false,
                        DataPointId = new DataPointId()
                        {
                            LorlemexId = dp.Assay.LorlemexId,
                            RowId = new RowId()
                            {
                                WellIndex = sample.WellIndex,
                                PlateId = plate.PlateId
                            }
                        }
                    };
                    dataPoints.Add(model);
                }

                var row = new RowModel()
                {
                    DataPoints = new ObservableCollection<DataPointModel>(dataPoints)
                };

                // The three lists grow together, so index i in plate headers, row headers and rows
                // always refers to the same sample.
                plateHeaders.Add(plateHeader);
                rowHeaders.Add(sampleHeader);
                rows.Add(row);
            }
        }

        // Assay column headers take their QC flags from the first plate only; later plates do not
        // change them.
        columnHeaders = assays.ToAssayHeaderModel(plates.First(), selectionType);

        return new Spreadsheet
        {
            PlateHeaders = plateHeaders,
            Rows = rows,
            RowHeaders = rowHeaders,
            ColumnHeaders = columnHeaders
        };
    }

    private static List<AssayHeaderModel> ToAssayHeaderModel(
        this List<Assay> assays,
        Plate plate,
        SelectionType selectionType)
    {
        // Assay failure and warning follow the same above-1 rule as samples, with auto failure
        // hidden behind a manual one.
        Lorlemex.Signature.Common.DataModel.ManualQcState manualQcState = plate.GetManualQcState(true);
        var qcResult = plate.QcResult;
        List<AssayHeaderModel> assayHeaders = new();
        foreach (var a in assays)
        {
            var assayIsFailed = manualQcState.IsAssayFailed(a.LorlemexId);
            bool assayIsAutoFailed = (int)qcResult.AssayQcFail[a.LorlemexId] > 1 && !assayIsFailed;

            assayHeaders.Add(new AssayHeaderModel
            {
                Assay = a,
                IsManualFailed = assayIsFailed,
                IsAutoFailed = assayIsAutoFailed,
                IsWarned = ((int)qcResult.AssayQcWarn[a.LorlemexId] > 1),
            });
        }
        // For normalized NPX every assay QC flag is cleared after being computed, so the headers
        // show no failure or warning.
        if (selectionType == SelectionType.NormalizedNpx)
        {
            foreach (var h in assayHeaders)
            {
                h.IsManualFailed = false;
                h.IsAutoFailed = false;
                h.IsWarned = false;
            }
        }
        return assayHeaders;

    }


    /// <summary>
    /// The plate header's name is the plate id value, and its row id matches the sample header
    /// built for the same well.
    /// </summary>
    private static PlateHeader ToPlateHeader(this Sample sample, PlateId platedId)
    {
        return new PlateHeader()
        {
            PlateName = platedId.Value,
            RowId = new RowId()
            {
                PlateId = platedId,
                WellIndex = sample.WellIndex
            }
        };
    }

    /// <summary>
    /// Returns one (plate, well) pair per header, in input order.
    /// </summary>
    public static List<(PlateId plateId, WellIndex wellIndex)> ToRowIds(this IEnumerable<SampleHeaderModel> samples)
    {
        return samples.Select(s => (s.RowId.PlateId, s.RowId.WellIndex)).ToList();
    }
    /// <summary>
    /// Returns each header's assay id in input order.
    /// </summary>
    public static List<LorlemexId> ToLorlemexIds(this IEnumerable<AssayHeaderModel> assays)
    {
        return assays.Select(a => a.Assay.LorlemexId).ToList();
    }

}
