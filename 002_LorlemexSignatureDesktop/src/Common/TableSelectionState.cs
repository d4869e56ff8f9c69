/*
 * Tracks a table's selection at three levels: whole assays, whole samples (plate and well pairs),
 * and single data points pairing a sample with an assay. Init must run before the toggles, filter
 * and expanding getters, because they read the full assay and sample lists it stores. A plain
 * click clears everything and selects one item. A ctrl-click toggles the item and can split a
 * whole-assay or whole-sample selection into single points. GetAllDataPoints expands assay and
 * sample selections into points, while the other getters report only their own set.
 */
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Desktop.Common;

/// <summary>
///     Represents the current selection state of a table, managing sets of
///     selected assays, data points, and samples. Provides methods to toggle,
///     clear, and query selection status for each type.
/// </summary>
public class TableSelectionState
{
    private List<LorlemexId> _allAssays;
    private List<(PlateId, WellIndex)> _allSamples;
    /// <summary>
    /// Samples that pass the current filter. Init points this at the same list as all samples, so
    /// equal counts mean no filter is active.
    /// </summary>
    private List<(PlateId, WellIndex)> _allVisibleSamples = new();
    private readonly HashSet<LorlemexId> _selectedAssays = new();

    private readonly HashSet<((PlateId, WellIndex), LorlemexId)> _selectedDataPoints =
        new();

    private readonly HashSet<(PlateId, WellIndex)> _selectedSamples = new();
    
    /// <summary>
    /// Sets a filter on the table selection state.
    /// </summary>
    /// <param name="samplesIncludedInFilter">The samples that are included in the filter.</param>
    /// <exception cref="ArgumentException">Throws if the included sample is not a subset of all samples.</exception>
    public void SetFilter(List<(PlateId, WellIndex)> samplesIncludedInFilter)
    {
        // Duplicates collapse only for this check. An empty filter passes and leaves no sample
        // visible.
        if (!samplesIncludedInFilter.ToHashSet().IsSubsetOf(_allSamples))
        {
            throw new ArgumentException("Not a valid filter.");
        }
        _allVisibleSamples = samplesIncludedInFilter;
    }

    public void Init(List<LorlemexId> assays, List<(PlateId, WellIndex)> samples)
    {
        // The lists are kept by reference, not copied, and existing selections are not cleared.
        _allAssays = assays;
        _allSamples = samples;
        _allVisibleSamples = samples;
    }

    public void ToggleAssay(LorlemexId lorlemexId, bool ctrlPressed)
    {
        if (ctrlPressed)
        {
            ControlToggleAssay(lorlemexId);
            return;
        }

        MarkAssayAsSelected(lorlemexId);
    }

    public void ToggleDataPoint(
        PlateId plateId,
        WellIndex wellIndex,
        LorlemexId lorlemexId,
        bool ctrlPressed
    )
    {
        if (ctrlPressed)
        {
            ControlToggleDataPoint(plateId, wellIndex, lorlemexId);
            return;
        }

        MarkDataPointAsSelected(plateId, wellIndex, lorlemexId);
    }

    public void ToggleSample(
        PlateId plateId,
        WellIndex wellIndex,
        bool ctrlPressed
    )
    {
        if (ctrlPressed)
        {
            ControlToggleSample(plateId, wellIndex);
            return;
        }

        MarkSampleAsSelected(plateId, wellIndex);
    }

    private void MarkAssayAsSelected(LorlemexId lorlemexId)
    {
        // Clearing first means a plain click leaves exactly one item selected across all three
        // sets.
        ClearAllSelection();
        _selectedAssays.Add(lorlemexId);
    }

    private void MarkDataPointAsSelected(
        PlateId plateId,
        WellIndex wellIndex,
        LorlemexId lorlemexId
    )
    {
        ClearAllSelection();
        _selectedDataPoints.Add(((plateId, wellIndex), lorlemexId));
    }

    private void MarkSampleAsSelected(PlateId plateId, WellIndex wellIndex)
    {
        ClearAllSelection();
        _selectedSamples.Add((plateId, wellIndex));
    }

    private void ControlToggleAssay(LorlemexId lorlemexId)
    {
        // While filtered, the assay toggles as single points for the visible samples rather than
        // as a whole assay. For example, with visible samples A and B and only A's point selected,
        // B's point is added. A second ctrl-click finds both present and removes them.
        if (_allVisibleSamples.Count != _allSamples.Count)
        {
            if (_selectedAssays.Remove(lorlemexId))
            {
                return;
            }
            
            if (!_allVisibleSamples.All(s => _selectedDataPoints.Contains((s, lorlemexId))))
            {
                _allVisibleSamples.ForEach(vs => _selectedDataPoints.Add((vs, lorlemexId)));
                return;
            }

            _selectedDataPoints.RemoveWhere(dp =>
                dp.Item2 == lorlemexId
                && _allVisibleSamples.Contains(dp.Item1)
            );
            return;
        }
        
        // Single points for this assay are dropped first because a whole-assay selection covers
        // them. If the assay was already selected, removing it leaves none of its cells selected.
        _selectedDataPoints.RemoveWhere(dp => dp.Item2 == lorlemexId); 
        if (!_selectedAssays.Add(lorlemexId))
        {
            _selectedAssays.Remove(lorlemexId);
        }
    }

    private void ControlToggleDataPoint(
        PlateId plateId,
        WellIndex wellIndex,
        LorlemexId lorlemexId
    )
    {
        // Ctrl-clicking a cell inside a whole selected assay or sample splits it. The whole
        // selection is removed and replaced by single points for every other cell it covered, so
        // the clicked cell ends up unselected.
        var hadSelectedAssay = _selectedAssays.Remove(lorlemexId);
        var hadSelectedSample = _selectedSamples.Remove((plateId, wellIndex));

        if (hadSelectedAssay)
        {
            // All samples are used here, filtered or not. Samples still wholly selected are
            // skipped because they already cover their cell.
            foreach (
                var sample in _allSamples.Where(s =>
                    s != (plateId, wellIndex)
                )
            )
            {
                // If sample isn't already selected then add its datapoint
                if (!_selectedSamples.Contains(sample))
                {
                    _selectedDataPoints.Add((sample, lorlemexId));
                }
            }
        }

        if (hadSelectedSample)
        {
            // Assays still wholly selected are skipped for the same reason.
            foreach (var assay in _allAssays.Where(a => a != lorlemexId))
            {
                if (!_selectedAssays.Contains(assay))
                {
                    _selectedDataPoints.Add(((plateId, wellIndex), assay));
                }
            }
        }

        // The clicked cell was just uncovered by the split, so it must not also be toggled on.
        if (hadSelectedAssay || hadSelectedSample)
        {
            return;
        }

        if (!_selectedDataPoints.Add(((plateId, wellIndex), lorlemexId)))
        {
            _selectedDataPoints.Remove(((plateId, wellIndex), lorlemexId));
        }
    }

    private void ControlToggleSample(PlateId plateId, WellIndex wellIndex)
    {
        // Single points of this sample are dropped so that a whole-sample selection does not
        // duplicate them, and deselecting clears them as well.
        _selectedDataPoints.RemoveWhere(dp => dp.Item1 == (plateId, wellIndex));
        if (!_selectedSamples.Add((plateId, wellIndex)))
        {
            _selectedSamples.Remove((plateId, wellIndex));
        }
    }

    public void ClearAllSelection()
    {
        _selectedAssays.Clear();
        _selectedDataPoints.Clear();
        _selectedSamples.Clear();
    }

    public IReadOnlyList<PlateId> GetSelectedPlates()
    {
        // Plates are taken from the expanded points, so a selected assay counts every plate in the
        // full sample list.
        return GetAllDataPoints().Select(dp => dp.Item1.Item1).Distinct().ToList().AsReadOnly();
    }

    /// <summary>
    /// Returns all selected data points. This is a combination of all
    /// individually selected data points and all data points belonging to fully
    /// selected assays or samples.
    /// </summary>
    /// <returns>A read only list of all selected data points.</returns>
    public IReadOnlyList<((PlateId, WellIndex), LorlemexId)> GetAllDataPoints()
    {
        // Copying keeps the stored set unchanged. The hash set merges overlaps, so a cell covered
        // by both a selected sample and a selected assay appears once. List order follows hash set
        // enumeration.
        HashSet<((PlateId, WellIndex), LorlemexId)> dataPoints = new(_selectedDataPoints);

        dataPoints.UnionWith(
            _selectedSamples.ToList().SelectMany(s =>
                _allAssays.Select(a => (s, a))
            )
        );
        
        dataPoints.UnionWith(
            _selectedAssays.ToList().SelectMany(a =>
                _allSamples.Select(s => (s, a))
            )
        );
        
        return dataPoints.ToList().AsReadOnly();
    }
    
    public IReadOnlyList<WellIndex> GetSelectedSamples(PlateId plateId)
    {
        return GetSelectedSamples()
            .Where(s => s.Item1 == plateId)
            .Select(s => s.Item2)
            .ToList()
            .AsReadOnly();
    }

    public IReadOnlyList<(PlateId, WellIndex)> GetSelectedSamples()
    {
        // Only samples that are wholly selected are returned, not samples implied by a selected
        // assay. The copy keeps callers away from the internal set.
        return new HashSet<(PlateId, WellIndex)>(_selectedSamples).ToList().AsReadOnly();
    }

    public IReadOnlyList<LorlemexId> GetSelectedAssays()
    {
        return new HashSet<LorlemexId>(_selectedAssays).ToList().AsReadOnly();
    }

    public IReadOnlyList<(WellIndex, LorlemexId)> GetSelectedDataPoints(
        PlateId plateId
    )
    {
        // Only points that are individually selected are included, reduced to well and assay pairs
        // for one plate.
        return GetSelectedDataPoints()
            .Where(dp => dp.Item1.Item1 == plateId)
            .Select(dp => (dp.Item1.Item2, dp.Item2))
            .ToList()
            .AsReadOnly();
    }

    public IReadOnlyList<((PlateId, WellIndex), LorlemexId)> GetSelectedDataPoints()
    {
        return new HashSet<((PlateId, WellIndex), LorlemexId)>(_selectedDataPoints)
            .ToList()
            .AsReadOnly();
    }

    public bool IsSampleSelected(PlateId plateId, WellIndex wellIndex)
    {
        return _selectedSamples.Contains((plateId, wellIndex));
    }

    public bool IsAssaySelected(LorlemexId lorlemexId)
    {
        return _selectedAssays.Contains(lorlemexId);
    }

    public bool IsDataPointSelected(
        PlateId plateId,
        WellIndex wellIndex,
        LorlemexId lorlemexId
    )
    {
        // Like the other Is methods, this checks one set only. A cell covered by a selected assay
        // or sample reports false here.
        return _selectedDataPoints.Contains(((plateId, wellIndex), lorlemexId));
    }
}
