/*
 * Contract that maps one-byte type codes to ESeriesMessage objects in both directions, with
 * helpers that create a message and pair it with its code as an ESeriesTypedMessage.
 */
using System;
using System.Collections.Generic;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;

namespace SyveVik.Devices.ESeries.Abstractions.Resolver
{
  public interface IESeriesMessageResolver
  {
    IEnumerable<Type> MessageTypes { get; }

    /// <summary>
    /// The new() constraint lets the message be built without arguments, and config defaults to
    /// null, so callers may omit it.
    /// </summary>
    TMessage Create<TMessage>(Action<TMessage> config = null) where TMessage : ESeriesMessage, new();
    
    ESeriesTypedMessage CreateTyped<TMessage>(Action<TMessage> config = null) where TMessage : ESeriesMessage, new();
    
    ESeriesTypedMessage TypeMessage<TMessage>(TMessage message) where TMessage : ESeriesMessage;

    bool TryGetType(ESeriesMessage message, out byte type);

    bool TryGetType<TMessageType>(out byte type) where TMessageType : ESeriesMessage;

    ESeriesMessage Resolve(byte type);

    bool TryResolve(byte type, out ESeriesMessage message);
  }
}
