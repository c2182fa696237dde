namespace PritaRen.Core.Services
{
    /// <summary>
    /// Receives the messages of type T that are published through the IMessageService.
    /// </summary>
    public interface IListener<T>
    {
        void MessageReceived(T message);
    }

    /// <summary>
    /// Publishes messages to the listeners of their type.
    /// </summary>
    public interface IMessageService
    {
        /// <summary>
        /// Registers the listener for every IListener&lt;T&gt; it implements.
        /// </summary>
        void AddListener(object listener);

        void Publish<TMessage>(TMessage message);
    }

    /// <summary>
    /// Published when settings are to be stored (a screen stops) and after they were stored.
    /// </summary>
    public class SettingsPersistedMessage
    {
    }
}
