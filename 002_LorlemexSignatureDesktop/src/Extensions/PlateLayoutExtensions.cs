/*
 * Builds display models for a plate layout: used wells get labelled models, not-used wells get
 * blank ones, and a layout with fewer than 96 wells is padded with blank models for the grid
 * positions it lacks.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Verity.Controls.Models;

namespace Lorlemex.Signature.Desktop.Extensions;

public static class PlateLayoutExtensions
{
    public static IEnumerable<PlateCellModel> GetPlateCellModels(this PlateLayout plateLayout)
    {
        var wells = plateLayout.Wells;
        
        foreach (var well in wells)
        {
            if (well.SampleType == SampleType.NotUsed)
            {
                yield return new PlateLayoutNotUsedWellModel(well.WellIndex.Row, well.WellIndex.Column);                    
            }
            else
            {
                // Plain samples show SAMPLE; every other type shows its abbreviation.
                var sampleType = well.SampleType == SampleType.Sample ? "SAMPLE" : well.SampleType.ToSampleTypeAbbrv();
                yield return new PlateLayoutWellModel(well.WellIndex.Row, well.WellIndex.Column, 
                    well.SampleId.Value,
                    well.SampleType.ToSampleType2LineText().Item1, 
                    well.SampleType.ToSampleType2LineText().Item2,
                    sampleType,
                    well.SampleType.GetBackGroundColor(),
                    false,
                    null
                    );
            }
        }

        // A layout with 96 or more wells is taken as complete and gets no padding.
        if (wells.Count >= 96)
        {
            yield break;
        }

        var wellIndexes = wells.Select(x => new ValueTuple<int, int>(x.WellIndex.Row, x.WellIndex.Column));

        // Grid positions are 1-based, running up to WellIndex.Rows and WellIndex.Columns, and
        // match the layout's wells only if those use the same numbering.
        var allRows = Enumerable.Range(1, WellIndex.Rows);
        var allCols = Enumerable.Range(1, WellIndex.Columns).ToList();

        var all96 = new List<ValueTuple<int, int>>();
                    
        foreach (var row in allRows)
        {
            foreach (var col in allCols)
            {
                all96.Add(new ValueTuple<int, int>(row, col));
            }
        }

        // Except compares row and column pairs by value and drops duplicates; for example, a
        // layout covering 90 distinct positions of a 96-position grid gets six padding models.
        var missing = all96.Except(wellIndexes).ToList();

        foreach (var (item1, item2) in missing)
        {
            yield return new PlateLayoutNotUsedWellModel(item1, item2);                    
        }

    }
}
