using System.Collections.Generic;
using Lorlemex.Signature.Desktop.Models;

namespace Lorlemex.Signature.Desktop.Services
{
    /// <summary>
    /// Providing a way to dynamically build the dialog.
    /// </summary>
    public class ConfirmationDialogBuilder
    {
        /// <summary>
        /// Options keep the order in which they are added, which the dialog can use to lay out
        /// buttons.
        /// </summary>
        private readonly List<ConfirmationOption> _options = new();

        /// <summary>
        /// The title of the dialog window.
        /// </summary>
        public string Title { get; private set; } = "Confirmation";

        /// <summary>
        /// The message for the user, that describes the action / situation.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// The options the user has to choose from.
        /// </summary>
        public IReadOnlyList<ConfirmationOption> Options => _options;

        /// <summary>
        /// Sets the title.
        /// </summary>
        public ConfirmationDialogBuilder WithTitle(string title)
        {
            Title = title;
            return this;
        }

        /// <summary>
        /// Sets the message.
        /// </summary>
        public ConfirmationDialogBuilder WithMessage(string message)
        {
            Message = message;
            return this;
        }

        /// <summary>
        /// Adds an option to be part of user choosable options.
        /// </summary>
        /// <param name="result">the desired return value for this option.</param>
        /// <param name="buttonStyle">a hint for how the return value should be presented to the user</param>
        public ConfirmationDialogBuilder AddOption(ConfirmationResult result, ButtonStyle buttonStyle = ButtonStyle.Primary)
        {
            // Duplicate results are not filtered; adding the same result twice gives two options.
            _options.Add(new ConfirmationOption(result, buttonStyle));
            return this;
        }
    }
}
