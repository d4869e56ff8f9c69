/*
 * Holds one logged event with the user and time stamp, each exposed as a toolkit-generated
 * observable property.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Lorlemex.Signature.Common.domain.legacy
{
    public partial class EventLogVM : ObservableValidator
    {
        /// <summary>
        /// Contains what happened.
        /// Ex: "Run Completed"
        /// </summary>
        [ObservableProperty]
        private string @event;

        [ObservableProperty]
        private string user;

        /// <summary>
        /// Its DateTime kind is not fixed here.
        /// </summary>
        [ObservableProperty]
        private DateTime timeStamp;
    }
}
