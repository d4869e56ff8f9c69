/*
 * Holds a panel's descriptive data as a bindable view model: each private field marked
 * ObservableProperty gets a generated public property that raises change notifications when set,
 * and the ObservableValidator base adds validation support.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;

namespace Lorlemex.Signature.Common.domain.legacy
{
    public partial class PanelVM : ObservableValidator
    {
        public PanelVM()
        { 
        }

        [ObservableProperty]
        private string name;

        [ObservableProperty]
        private ProductType productType;

        [ObservableProperty]
        private string shortName;

        [ObservableProperty]
        private int version;

        [ObservableProperty]
        private string detection;

        [ObservableProperty]
        private string detCtrlAssay;

        [ObservableProperty]
        private string incCtrlAssay;

        [ObservableProperty]
        private string extCtrlAssay;

        [ObservableProperty]
        private bool systemPanel;
        
        [ObservableProperty]
        private string sourceFile;

        /// <summary>
        /// Starts null, unlike the assays list, so callers must assign it before reading it.
        /// </summary>
        [ObservableProperty]
        private List<string> assayNames;

        /// <summary>
        /// Starts as an empty list; adding items to it raises no notification, only assigning a new
        /// list does.
        /// </summary>
        [ObservableProperty]
        private List<AssayVM> assays = [];

        [ObservableProperty]
        private bool completedQC;
    }
}
