/*
 * A view model that holds one run's state: plate and chip identifiers, review and exclusion flags,
 * sample lists, detection limits, and linked chip run, QC result and signal view models. Each
 * field carries ObservableProperty, so the CommunityToolkit source generator emits a public
 * property that raises change notifications when it is assigned a different value. The class must
 * stay partial for that generated code to merge in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using CommunityToolkit.Mvvm.ComponentModel;


namespace Lorlemex.Signature.Common.domain.legacy
{
    public partial class RunVM : ObservableValidator
    {
        [ObservableProperty]
        private Guid guid;

        [ObservableProperty]
        private PlateId plateId;

        [ObservableProperty]
        private string panelLotID;

        [ObservableProperty]
        private string samplePlateLotID;

        [ObservableProperty]
        private string samplePlateBarcode;

        [ObservableProperty]
        private string reagentPlateBarcode;

        [ObservableProperty]
        private string reagentPlateName;

        [ObservableProperty]
        private string rerunOf;

        [ObservableProperty]
        private string reviewComments;

        [ObservableProperty]
        private bool userExcluded;

        [ObservableProperty]
        private string userExcludedReason;

        [ObservableProperty]
        private string chipBarcode;

        [ObservableProperty]
        private PanelId panelId;

        /// <summary>
        /// Starts as an empty list so readers can enumerate it without a null check. Adding or
        /// removing items raises no notification; only assigning a new list does.
        /// </summary>
        [ObservableProperty]
        private List<SampleVM> samples = new List<SampleVM>();

        /// <summary>
        /// Keys are unique, so assigning a detection limit to an existing LorlemexId overwrites it;
        /// in-place edits raise no notification.
        /// </summary>
        [ObservableProperty]
        private Dictionary<LorlemexId, double> lod = new Dictionary<LorlemexId, double>();

        [ObservableProperty]
        private ChipRunVM chipRun;

        /// <summary>
        /// Both replicate lists start empty and, like the samples list, notify only when the whole
        /// list is replaced.
        /// </summary>
        [ObservableProperty]
        private List<SampleId> samplePlateReplicates = new List<SampleId>();

        [ObservableProperty]
        private List<SampleId> crossPlateReplicates = new List<SampleId>();

        /// <summary>
        /// Nothing here links this flag to the completer name below; each is set on its own.
        /// </summary>
        [ObservableProperty]
        private bool qcReviewComplete;

        [ObservableProperty]
        private string qcReviewCompletedBy;

        [ObservableProperty]
        private QCResultVM qCResult;

        [ObservableProperty]
        private string sampleFootprint;

        [ObservableProperty]
        private bool hasAmplificationData;

        [ObservableProperty]
        private bool storeChipRunData;

        [ObservableProperty]
        private string plateWarning;

        [ObservableProperty]
        private SignalVM signal;
    }
}
