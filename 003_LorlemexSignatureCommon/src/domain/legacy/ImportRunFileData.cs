/*
 * Collects the inputs for importing one run file: path, IFC barcode, notes, plate mapping guids,
 * and names plus layout and manifest guids for up to two runs, each exposed as a toolkit-generated
 * observable property.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Lorlemex.Signature.Common.domain.legacy
{
    public partial class ImportRunFileData : ObservableValidator
    {
        [ObservableProperty]
        private string filePath;

        [ObservableProperty]
        private string iFCBarcode;

        [ObservableProperty]
        private string runNotes;

        /// <summary>
        /// Every guid here is nullable, so a mapping, layout or manifest can stay unset.
        /// </summary>
        [ObservableProperty]
        private Guid? samplePlateIFCMappingGuid;

        [ObservableProperty]
        private Guid? assayPlateIFCMappingGuid;

        [ObservableProperty]
        private string run1Name;

        [ObservableProperty]
        private Guid? samplePlate1LayoutGuid;

        [ObservableProperty]
        private Guid? samplePlate1ManifestGuid;

        [ObservableProperty]
        private string run2Name;

        [ObservableProperty]
        private Guid? samplePlate2LayoutGuid;

        [ObservableProperty]
        private Guid? samplePlate2ManifestGuid;

        /// <summary>
        /// Setting this flag does not clear or require the run 2 fields.
        /// </summary>
        [ObservableProperty]
        private bool runSplitedIn2;
    }
}
