/*
 * Lets message types be registered by an enumeration value: the enumeration's Id is narrowed to a
 * byte and passed to the builder's Add, and the builder is returned so calls chain.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Resolver;
using SyveVik.Devices.Utility.Enumerations;

namespace SyveVik.Devices.ESeries.Messaging.Builders
{
    public static class MessageResolverBuilderExtensions
    {
        public static IESeriesMessageResolverBuilder Add<TMessageType>(this IESeriesMessageResolverBuilder resolver, Enumeration enumeration)
            where TMessageType : ESeriesMessage, new()
        {
            resolver.Add<TMessageType>((byte)enumeration.Id);
            return resolver;
        }
    }
}
