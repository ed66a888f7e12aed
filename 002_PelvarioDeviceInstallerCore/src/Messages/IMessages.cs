using System;
using System.Collections.Generic;

namespace Pelvario.DeviceInstaller.Core.Messages
{
    /// <summary>
    /// Messages the app's pages pass to each other; the latest message of each type is kept.
    /// </summary>
    public interface IMessages
    {
        void Send<TMessage>(TMessage message);
        TMessage Latest<TMessage>();
    }

    public class MessageStore : IMessages
    {
        private readonly Dictionary<Type, object> _latest = new Dictionary<Type, object>();

        public void Send<TMessage>(TMessage message)
        {
            lock (_latest) _latest[typeof(TMessage)] = message;
        }

        public TMessage Latest<TMessage>()
        {
            lock (_latest) return _latest.TryGetValue(typeof(TMessage), out var message) ? (TMessage)message : default;
        }
    }
}
