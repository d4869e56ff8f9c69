/*
 * Converts project data for the detectability QC view into per-assay missing-data percentages and
 * into a table of LOD values per plate and assay, each with a warning flag.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Core.Calculations;
using Lorlemex.Signature.Core.Interface;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Common.domain.DataModel;

namespace Lorlemex.Signature.Desktop.QCViewConverters.Detectability;

public static class Converter
{
    internal static List<MissingFrequencyModel> ToMissingFrequency(this IProject project, PanelId panelId)
    {
        var result = new List<MissingFrequencyModel>();
        // The project is cast to Project, so only that implementation is accepted here; only
        // entries of type Assay are kept.
        var missingFrequencies = MissingFrequencies.CalculateMissingFrequency((Project)project, panelId)
            .Where(a => a.Assay.AssayType == AssayType.Assay);
        result.AddRange(missingFrequencies.Select(frequency => frequency.Into()));

        return result;
    }

    /// <summary>
    /// Frequencies arrive as fractions and leave as percentages, e.g. OutsideLoq 0.1 gives 10,
    /// MissingData 0.05 plus LoqUndefined 0.02 gives 7, and Value 0.2 gives ValidData 80.
    /// </summary>
    public static MissingFrequencyModel Into(this MissingFrequency frequency)
    {
        return new MissingFrequencyModel
        {
            DisplayName = frequency.Assay.DisplayName,
            Frequencies = new DetectabilityData
            {
                OutsideLoq = frequency.OutsideLoq * 100,
                MissingData = (frequency.MissingData + frequency.LoqUndefined) * 100,
                ValidData = (100 - frequency.Value * 100)
            }
        };
    }

    /// <summary>
    /// Creates a value to display in the UI from an IProject.
    /// </summary>
    public static DetectabilityTableModel ToDetectabilityModel(this IProject project, PanelId panelId)
    {
        var overview = new DetectabilityTableModel()
        {
            Rows = new(),
            Headers = new()
        };


        var panel = project.GetSelectedPanel(panelId);
        // Columns are the category 0 or 1 assays of type Assay, kept in the panel's order.
        var assays = panel.Assays.Where(a => (a.Category == AssayCategory.Category0 || a.Category == AssayCategory.Category1) && (a.AssayType == AssayType.Assay)).ToList();

        // Only included plates of this panel make rows, sorted by SortOrderHelper.
        var plates = project.GetPlates(PlateFilter.IncludedPlates).Where(p => p.PanelId == panel.PanelId);

        overview.Headers.AddRange(assays.Select(assay => assay.DisplayName));

        foreach (var plate in plates.OrderBy(p => p.SortOrderHelper))
        {
            var dataRow = new LodRow
            {
                PlateName = plate.PlateId.Value,
                LodEntries = new List<LodEntry>()
            };

            // Entries follow the assay list, so each entry lines up with the header of the same
            // index.
            foreach (var (assay, idx) in assays.Select((x, i) => (x, i)))
            {
                var p = plate.Lod[assay.LorlemexId];
                // A value is flagged when its magnitude exceeds 2.5, e.g. -3.0 is flagged and 2.5
                // is not.
                var cell = new LodEntry()
                {
                    HasLodWarning = Math.Abs(p) > 2.5,
                    Value = p.ToDisplayValue()
                };

                dataRow.LodEntries.Add(cell);
            }
            overview.Rows.Add(dataRow);
        }
        return overview;
    }
}
