/*
 * Registers TPacketHandler as the singleton IESeriesPacketHeaderFactory and binds the callback to
 * configure PacketHeaderOptions through the options system. It returns the same collection so
 * calls can be chained.
 */
using Microsoft.Extensions.DependencyInjection;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Packet
{
    public static class PacketServiceCollectionExtensions
    {
        public static IServiceCollection AddPacketHandler<TPacketHandler>(
            this IServiceCollection collection,
            System.Action<PacketHeaderOptions> handlerOptions)
            where TPacketHandler : class, IESeriesPacketHeaderFactory
        {
            collection.AddSingleton<IESeriesPacketHeaderFactory, TPacketHandler>()
                .Configure(handlerOptions);
            return collection;
        }
    }
}
