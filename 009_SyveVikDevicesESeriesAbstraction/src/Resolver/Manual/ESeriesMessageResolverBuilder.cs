using System;
using System.Collections.Generic;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;

namespace SyveVik.Devices.ESeries.Abstractions.Resolver.Manual
{
    /// <summary>
    /// Builds an <see cref="IESeriesMessageResolver"/> from message types registered by hand
    /// under their type codes.
    /// </summary>
    public class ESeriesMessageResolverBuilder : IESeriesMessageResolverBuilder
    {
        private readonly Dictionary<byte, Func<ESeriesMessage>> _factories = new Dictionary<byte, Func<ESeriesMessage>>();
        private readonly Dictionary<Type, byte> _codes = new Dictionary<Type, byte>();

        /// <summary>
        /// Registers <typeparamref name="TMessage"/> under <paramref name="code"/>; resolving the
        /// code always gives <paramref name="singleton"/>.
        /// </summary>
        public IESeriesMessageResolverBuilder Add<TMessage>(byte code, TMessage singleton) where TMessage : ESeriesMessage
        {
            _factories[code] = () => singleton;
            _codes[typeof(TMessage)] = code;
            return this;
        }

        /// <summary>
        /// Registers <typeparamref name="TMessage"/> under <paramref name="code"/>; resolving the
        /// code gives a new instance.
        /// </summary>
        public IESeriesMessageResolverBuilder Add<TMessage>(byte code) where TMessage : ESeriesMessage, new()
        {
            _factories[code] = () => new TMessage();
            _codes[typeof(TMessage)] = code;
            return this;
        }

        /// <summary>
        /// The resolver of the types registered so far.
        /// </summary>
        public IESeriesMessageResolver Build() =>
            new ESeriesMessageResolver(new Dictionary<byte, Func<ESeriesMessage>>(_factories), new Dictionary<Type, byte>(_codes));
    }

    /// <summary>
    /// Resolves message types and type codes from the registrations of an
    /// <see cref="ESeriesMessageResolverBuilder"/>.
    /// </summary>
    public class ESeriesMessageResolver : IESeriesMessageResolver
    {
        private readonly IReadOnlyDictionary<byte, Func<ESeriesMessage>> _factories;
        private readonly IReadOnlyDictionary<Type, byte> _codes;

        /// <summary>
        /// Creates a new instance of <see cref="ESeriesMessageResolver"/>
        /// </summary>
        public ESeriesMessageResolver(IReadOnlyDictionary<byte, Func<ESeriesMessage>> factories, IReadOnlyDictionary<Type, byte> codes)
        {
            _factories = factories;
            _codes = codes;
        }

        /// <inheritdoc />
        public IEnumerable<Type> MessageTypes => _codes.Keys;

        /// <inheritdoc />
        public TMessage Create<TMessage>(Action<TMessage> config = null) where TMessage : ESeriesMessage, new()
        {
            var message = new TMessage();
            config?.Invoke(message);
            return message;
        }

        /// <inheritdoc />
        public ESeriesTypedMessage CreateTyped<TMessage>(Action<TMessage> config = null) where TMessage : ESeriesMessage, new() =>
            TypeMessage(Create(config));

        /// <summary>
        /// Pairs <paramref name="message"/> with its type code; throws
        /// <see cref="ArgumentException"/> when its type is not registered.
        /// </summary>
        public ESeriesTypedMessage TypeMessage<TMessage>(TMessage message) where TMessage : ESeriesMessage
        {
            if (!TryGetType(message, out var code))
                throw new ArgumentException($"No type code is registered for message type '{message?.GetType().Name}'", nameof(message));

            return new ESeriesTypedMessage(code, message);
        }

        /// <inheritdoc />
        public bool TryGetType(ESeriesMessage message, out byte type)
        {
            type = default;
            return message != null && _codes.TryGetValue(message.GetType(), out type);
        }

        /// <inheritdoc />
        public bool TryGetType<TMessageType>(out byte type) where TMessageType : ESeriesMessage =>
            _codes.TryGetValue(typeof(TMessageType), out type);

        /// <summary>
        /// A message of the type registered under <paramref name="type"/>; throws
        /// <see cref="ArgumentOutOfRangeException"/> when none is.
        /// </summary>
        public ESeriesMessage Resolve(byte type) =>
            TryResolve(type, out var message)
                ? message
                : throw new ArgumentOutOfRangeException(nameof(type), type, "No message type is registered under this type code");

        /// <inheritdoc />
        public bool TryResolve(byte type, out ESeriesMessage message)
        {
            message = null;
            if (!_factories.TryGetValue(type, out var factory))
                return false;

            message = factory();
            return true;
        }
    }
}
