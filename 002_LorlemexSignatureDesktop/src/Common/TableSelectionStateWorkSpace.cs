using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Desktop.Common;

/// <summary>
/// Holds three independent selection sets (whole assays, whole samples, single data points); a
/// selected assay or sample stands for its full row or column only when expanded by
/// GetAllDataPoints.
/// </summary>
public class TableSelectionStateWorkSpace
{
    private readonly HashSet<LorlemexId> _selectedAssays = new();
    private readonly HashSet<((PlateId, WellIndex), LorlemexId)> _selectedDataPoints = new();
    
    private readonly HashSet<(PlateId, WellIndex)> _selectedSamples = new();
    private List<LorlemexId> _allAssays;

    private List<(PlateId, WellIndex)> _allSamples;

    /// <summary>
    /// Must be called before GetAllDataPoints or GetSelectedPlates, which read these lists; the
    /// lists are kept by reference, not copied.
    /// </summary>
    public void Init(List<LorlemexId> assays, List<(PlateId, WellIndex)> samples) {
        _allAssays = assays;
        _allSamples = samples;
    }

    /// <summary>
    /// Without Ctrl a click replaces every selection of all three kinds; with Ctrl only this assay
    /// flips and the rest stays.
    /// </summary>
    public void ToggleAssay(LorlemexId lorlemexId, bool ctrlPressed) {
        if (ctrlPressed) {
            ControlToggleAssay(lorlemexId);
            return;
        }

        MarkAssayAsSelected(lorlemexId);
    }

    public void ToggleDataPoint(PlateId plateId, WellIndex wellIndex, LorlemexId lorlemexId, bool ctrlPressed) {
        if (ctrlPressed) {
            ControlToggleDataPoint(plateId, wellIndex, lorlemexId);
            return;
        }

        MarkDataPointAsSelected(plateId, wellIndex, lorlemexId);
    }

    public void ToggleSample(PlateId plateId, WellIndex wellIndex, bool ctrlPressed) {
        if (ctrlPressed) {
            ControlToggleSample(plateId, wellIndex);
            return;
        }

        MarkSampleAsSelected(plateId, wellIndex);
    }

    private void MarkAssayAsSelected(LorlemexId lorlemexId) {
        ClearAllSelection();
        _selectedAssays.Add(lorlemexId);
    }

    private void MarkDataPointAsSelected(PlateId plateId, WellIndex wellIndex, LorlemexId lorlemexId) {
        ClearAllSelection();
        _selectedDataPoints.Add(((plateId, wellIndex), lorlemexId));
    }

    private void MarkSampleAsSelected(PlateId plateId, WellIndex wellIndex) {
        ClearAllSelection();
        _selectedSamples.Add((plateId, wellIndex));
    }

    private void ControlToggleAssay(LorlemexId lorlemexId) {
        // Add returns false when the id is already present, so one hash lookup decides between
        // select and deselect.
        if (!_selectedAssays.Add(lorlemexId)) _selectedAssays.Remove(lorlemexId);
    }

    private void ControlToggleDataPoint(PlateId plateId, WellIndex wellIndex, LorlemexId lorlemexId) {
        if (!_selectedDataPoints.Add(((plateId, wellIndex), lorlemexId)))
            _selectedDataPoints.Remove(((plateId, wellIndex), lorlemexId));
    }

    private void ControlToggleSample(PlateId plateId, WellIndex wellIndex) {
        if (!_selectedSamples.Add((plateId, wellIndex))) _selectedSamples.Remove((plateId, wellIndex));
    }

    public void ClearAllSelection() {
        _selectedAssays.Clear();
        _selectedDataPoints.Clear();
        _selectedSamples.Clear();
    }

    // Return a unique list from all data points of the selected plate ids
    public IReadOnlyList<PlateId> GetSelectedPlates() {
        return GetAllDataPoints()
            .Select(dp => dp.Item1.Item1) // Extract PlateId from tuple
            .Distinct() // Ensure only unique PlateIds
            .ToList()
            .AsReadOnly();
    }
    
    // Return a unique list of all selected datasets
    public IReadOnlyList<((PlateId, WellIndex), LorlemexId)> GetAllDataPoints() {
        // Explicit points, expanded samples and expanded assays can overlap; the set keeps each
        // point once. Example: sample (P1,W3) plus assay A both yield ((P1,W3),A), which appears
        // once.
        var allSelected = new HashSet<((PlateId, WellIndex), LorlemexId)>(_selectedDataPoints);

        // Add DataPoints from selected samples
        allSelected.UnionWith(
            _selectedSamples.ToList().SelectMany(s => _allAssays.Select(a => (s, a)))
        );

        // Add DataPoints from selected assays
        allSelected.UnionWith(
            _selectedAssays.ToList().SelectMany(a => _allSamples.Select(s => (s, a)))
        );

        // Order follows the hash set and is not stable; callers should not rely on it.
        return allSelected.ToList().AsReadOnly();
    }

    // Return a unique list of all samples of a given plate    
    public IReadOnlyList<WellIndex> GetSelectedSamples(PlateId plateId) {
        // Only explicitly selected samples count here; wells reached through a selected assay are
        // not included.
        return GetSelectedSamples().Where(s => s.Item1 == plateId).Select(s => s.Item2).ToList().AsReadOnly();
    }

    // Return a unique list of all samples
    public IReadOnlyList<(PlateId, WellIndex)> GetSelectedSamples() {
        var selectedSamples = new HashSet<(PlateId, WellIndex)>(_selectedSamples);

        return selectedSamples.ToList().AsReadOnly();
    }

    // Return a unique list of all assays
    public IReadOnlyList<LorlemexId> GetSelectedAssays() {
        var selectedAssays = new HashSet<LorlemexId>(_selectedAssays);

        return selectedAssays.ToList().AsReadOnly();
    }

    // Return a unique list of all selected data points in a plate
    public IReadOnlyList<(WellIndex sampleIndex, LorlemexId lorlemexId)> GetSelectedDataPoints(PlateId plateId) {
        // Only single-clicked data points are returned, not those implied by selected samples or
        // assays.
        return GetSelectedDataPoints().Where(dp => dp.Item1.Item1 == plateId)
            .Select(dp => (dp.Item1.Item2, dp.Item2)).ToList().AsReadOnly();
    }

    // Return a unique list of all selected data points
    public IReadOnlyList<((PlateId, WellIndex), LorlemexId)> GetSelectedDataPoints() {
        var selectedDataPoints = new HashSet<((PlateId, WellIndex), LorlemexId)>(_selectedDataPoints);

        return selectedDataPoints.ToList().AsReadOnly();
    }

    // See if a sample is selected
    public bool IsSampleSelected(PlateId plateId, WellIndex wellIndex) {
        return _selectedSamples.Contains((plateId, wellIndex));
    }

    // See if an assay is selected
    public bool IsAssaySelected(LorlemexId lorlemexId) {
        return _selectedAssays.Contains(lorlemexId);
    }

    // See if a data point is selected
    public bool IsDataPointSelected(PlateId plateId, WellIndex wellIndex, LorlemexId lorlemexId) {
        return _selectedDataPoints.Contains(((plateId, wellIndex), lorlemexId));
    }
}
