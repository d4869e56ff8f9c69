using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Verity.Controls;

namespace Lorlemex.Signature.Desktop.Extensions;

/// <summary>
/// Provides extension methods on <see cref="IMessenger"/>.
/// </summary>
public static class MessengerExtensions
{
    /// <summary>
    /// The message is built before the delay but sent only afterwards; with a delay the returned
    /// task completes only after the toast is sent.
    /// </summary>
    public static async Task ShowToast(this IMessenger messenger, string body, AlertType alertType = default, int delayMilliseconds = 0)
    {
        var toastMessage = new ToastMessage(body, alertType);
        if (delayMilliseconds > 0)
        {
            await Task.Delay(delayMilliseconds);
        }
        messenger.Send(toastMessage);
    }
    
    /// <summary>
    /// Registers a recipient for a given type of asynchronous message.
    /// </summary>
    /// <typeparam name="TMessage">The type of message to receive.</typeparam>
    /// <param name="messenger">The messenger instance to use.</param>
    /// <param name="recipient">The recipient that will receive the messages.</param>
    /// <exception cref="ArgumentNullException">
    /// Thrown when the <paramref name="recipient"/> parameter is <see langword="null"/>.
    /// </exception>
    public static void Register<TMessage>(this IMessenger messenger, IAsyncRecipient<TMessage> recipient)
        where TMessage : AsyncMessage =>
        messenger.Register<IAsyncRecipient<TMessage>, TMessage>(
            recipient,
            static (r,message) =>
            {
                // The handler is static so it captures nothing; the recipient is passed back in as
                // r and cast to reach ReceiveAsync.
                if (r is IAsyncRecipient<TMessage> recipient) {
                    Task task = recipient.ReceiveAsync(message, message.CancellationToken);
                    // Each recipient adds its task to the message, so the sender can await every
                    // receiver together.
                    message.Reply(task);
                }
            });
    
    /// <summary>
    /// Asynchronously sends an async message of a specified type using the default channel.
    /// </summary>
    /// <typeparam name="TMessage">The type of message to send.</typeparam>
    /// <param name="messenger">The messenger instance to use.</param>
    /// <param name="message">The message being sent.</param>
    /// <returns>A task that represents the async operation.</returns>
    public static Task SendAsync<TMessage>(this IMessenger messenger, TMessage message)
        where TMessage : AsyncMessage
    {
        messenger.Send(message);

        // Send runs the handlers synchronously, so Responses is complete here; with no recipients
        // the task completes at once.
        return Task.WhenAll(message.Responses);
    }
    
    /// <summary>
    /// Asynchronously sends an async message of a specified type using the default channel.
    /// </summary>
    /// <typeparam name="TMessage">The type of message to send.</typeparam>
    /// <param name="messenger">The messenger instance to use.</param>
    /// <returns>A task that represents the async operation.</returns>
    public static Task SendAsync<TMessage>(this IMessenger messenger)
        where TMessage : AsyncMessage, new() => SendAsync(messenger, new TMessage());

    public interface IAsyncRecipient<TMessage> where TMessage : AsyncMessage
    {
        Task ReceiveAsync(TMessage message, CancellationToken cancellationToken);
    }

    /// <summary>
    /// A request message whose replies are tasks, carrying its own cancellation token linked to the
    /// caller's.
    /// </summary>
    public class AsyncMessage : CommunityToolkit.Mvvm.Messaging.Messages.CollectionRequestMessage<Task>
    {
        private readonly CancellationTokenSource _cancellationTokenSource;
        
        protected AsyncMessage(CancellationToken cancellationToken = default)
        {
            _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        }

        /// <summary>
        /// The source is always created in the constructor, so the fallback to None is never
        /// reached here.
        /// </summary>
        public CancellationToken CancellationToken => _cancellationTokenSource?.Token ?? CancellationToken.None;
    }
    
    public class AsyncMessage<T> : AsyncMessage
    {
        public T Value { get; }

        public AsyncMessage(T value, CancellationToken cancellationToken = default) : base(cancellationToken)
        {
            Value = value;
        }
    }
}
