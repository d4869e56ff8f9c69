/*
 * View model for one assay signal; the toolkit's ObservableProperty generator turns each private
 * field into a public property that raises change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Lorlemex.Signature.Common.domain.legacy
{
    public partial class AssaySignalVM : ObservableValidator
    {
        [ObservableProperty]
        private string assayIndexName;

        [ObservableProperty]
        private string meanCtValue;

        [ObservableProperty]
        private bool detectedSignal;

        [ObservableProperty]
        private bool expectedSignal;
    }
}
