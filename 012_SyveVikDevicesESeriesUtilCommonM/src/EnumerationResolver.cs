/*
 * Replaces the numeric enumeration values in a routed message's header and body with the instances
 * that a resolver's numeral lookups return for each Id. ResolveNumerals handles the header and
 * then passes the body to ResolveInner, which walks it recursively with a visitor that rewrites
 * value types and map keys at every nesting level.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Messages.Enumerations;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default.Processing.Visitors;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using System.Collections.Generic;

namespace SyveVik.Devices.ESeries.Util.CommonMessages
{
    public static class EnumerationResolver
    {
        public static EnumerationTypingVisitor<MessageValueType, MessageMapKey> DefaultTypingVisitor => EnumerationTypingVisitor<MessageValueType, MessageMapKey>.Default;

        public static void ResolveNumerals(IESeriesEnumerationResolver enumerationResolver, SyveVik.Devices.ESeries.Abstractions.Messages.IESeriesRoutedMessage msg)
        {
            var resolver = enumerationResolver.NumeralResolver;
            msg.MessageHeader.MessageType = resolver.GetMessageType(msg.MessageHeader.MessageType.Id);
            msg.MessageHeader.Interface = resolver.GetInterface(msg.MessageHeader.Interface.Id);
            // GetClass takes the interface resolved on the line before, so the interface must be
            // resolved first; if GetClass returns null, the original class is kept.
            var cls = resolver.GetClass(msg.MessageHeader.Interface, msg.MessageHeader.Class.Id);
            msg.MessageHeader.Class = cls ?? msg.MessageHeader.Class;
            msg.MessageHeader.Component = resolver.GetComponent(msg.MessageHeader.Component.Id);
            msg.MessageHeader.LocationPrefix = resolver.GetLocationPrefix(msg.MessageHeader.LocationPrefix.Id);
            ResolveInner(enumerationResolver, msg.TypedMessage);
        }

        public static void ResolveInner(IESeriesEnumerationResolver enumerationResolver, ESeriesMessage message) => new EnumVisitor(enumerationResolver).Visit(message);

        private struct EnumVisitor: IESeriesMessageVisitor
        {
            private IESeriesEnumerationResolver Resolver { get; }
            private IEnumerationNumeralResolver NumeralResolver { get; }

            public EnumVisitor(IESeriesEnumerationResolver resolver)
            {
                Resolver = resolver;
                // Read once here so that every Visit call reuses the same numeral resolver.
                NumeralResolver = Resolver.NumeralResolver;
            }

            public void Visit(ESeriesMessage message, object context = null)
            {
                // Maps and typed messages recurse into their single inner message, and arrays
                // resolve their element type before visiting each element. Dynamic arrays visit
                // each typed element, so the typed case resolves its type. Any other value is left
                // unchanged.
                switch(message) 
                {
                    case ESeriesMap m:
                        m.Type = NumeralResolver.GetMessageValueType(m.Type.Id);
                        m.Key = NumeralResolver.GetMapKey(m.Key.Id);
                        Visit(m.Message);
                        break;
                    case ESeriesTypedMessage t: 
                        t.Type = NumeralResolver.GetMessageValueType(t.Type.Id);
                        Visit(t.Message);
                        break;
                    case ESeriesArray a:
                        a.ElementType = NumeralResolver.GetMessageValueType(a.ElementType.Id);
                        // The array is cast to its IEnumerable<ESeriesMessage> value view so that
                        // its elements can be enumerated.
                        foreach(var message2 in ((ESeriesMessage<IEnumerable<ESeriesMessage>>)a).Value)
                            Visit(message2);
                        break;
                    case ESeriesDynamicArray da:
                        foreach(var message2 in ((ESeriesMessage<IEnumerable<ESeriesTypedMessage>>)da).Value)
                            Visit(message2);
                        break;
                }
            }
        }
    }
}
