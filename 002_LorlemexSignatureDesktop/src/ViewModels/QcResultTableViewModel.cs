/*
 * Builds the QC result rows for one plate. The constructor converts the plate's assay QC and run
 * QC criteria into two separate collections. The run QC collection is the one shown first:
 * QcResultsToDisplay starts as the same instance as RunQcResultInfos.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Desktop.QCViewConverters.SampleQc;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class QcResultTableViewModel : ViewModelBase
{
    [ObservableProperty]
    private ObservableCollection<QcResultInfo> _qcResultsToDisplay;

    [ObservableProperty]
    private ObservableCollection<QcResultInfo> _assayQcResultInfos;

    [ObservableProperty]
    private ObservableCollection<QcResultInfo> _runQcResultInfos;

    [ObservableProperty]
    private bool _showAssayQc;

    public QcResultTableViewModel(Plate plate)
    {
        // Fields are assigned directly, so no property change notifications are raised during
        // construction.
        _assayQcResultInfos = GenerateQcResultInfos(plate, QcResultType.AssayQc);
        _runQcResultInfos = GenerateQcResultInfos(plate, QcResultType.RunQc);
        _qcResultsToDisplay = _runQcResultInfos;
    }

    /// <summary>
    /// Turns each criterion of the requested type into a display row, keeping the criteria order;
    /// if there are no criteria, the collection is empty.
    /// </summary>
    private static ObservableCollection<QcResultInfo> GenerateQcResultInfos(
        Plate plate,
        QcResultType resultType)
    {
        var infos = new ObservableCollection<QcResultInfo>();
        var qcCriteria = plate.QcResult.GenerateQcCriteria(resultType);
        foreach (var qcCriterion in qcCriteria)
        {
            infos.Add(Converter.ToQcResultInfo(qcCriterion));
        }

        return infos;
    }
}
