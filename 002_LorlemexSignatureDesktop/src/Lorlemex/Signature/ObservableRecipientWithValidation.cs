/*
 * Base view model that adds ObservableValidator validation and, on construction, registers itself
 * on a messenger for each message type it handles.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

namespace Lorlemex.Signature
{
    public abstract class ObservableRecipientWithValidation : ObservableValidator
    {
        protected ObservableRecipientWithValidation()
            : this(WeakReferenceMessenger.Default)
        {
        }

        private ObservableRecipientWithValidation(IMessenger messenger)
        {
            // Must be set before registration, which reads this property.
            this.Messenger = messenger;

            // Register all messages for the current instance
            IMessengerExtensions.RegisterAll(this.Messenger, this);
        }

        protected IMessenger Messenger { get; }

        /// <summary>
        /// Removes all of this instance's registrations on that same messenger.
        /// </summary>
        public void UnregisterAll()
        {
            this.Messenger.UnregisterAll(this);
        }
    }
}
