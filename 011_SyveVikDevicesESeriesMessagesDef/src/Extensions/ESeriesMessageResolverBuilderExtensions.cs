/*
 * Registers the library's value classes with a resolver builder, each under the one-byte type code
 * taken from its ESeriesMessageMetadataAttribute, so the codes live on the value classes and are
 * not repeated here. AddDefaults chains the builder's Add calls and returns what the last call
 * returns. The invalid message is registered with its shared ESeriesInvalidMessage.Default
 * instance, while every other class is registered by type alone. The codes match the ids of
 * MessageValueType.
 */
using System.Reflection;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Resolver;
using SyveVik.Devices.ESeries.Messages.Default.Values;

namespace SyveVik.Devices.ESeries.Messages.Default.Extensions
{
    /// <summary>
    /// Registers the default message value types.
    /// </summary>
    public static class ESeriesMessageResolverBuilderExtensions
    {
        /// <summary>
        /// Registers every value type of this library under the type code of its
        /// <see cref="ESeriesMessageMetadataAttribute"/>, the invalid message as a singleton.
        /// </summary>
        public static IESeriesMessageResolverBuilder AddDefaults(this IESeriesMessageResolverBuilder builder) =>
            builder.Add(CodeOf<ESeriesInvalidMessage>(), ESeriesInvalidMessage.Default)
                .Add<ESeriesBoolean>(CodeOf<ESeriesBoolean>())
                .Add<ESeriesUInt8>(CodeOf<ESeriesUInt8>())
                .Add<ESeriesInt8>(CodeOf<ESeriesInt8>())
                .Add<ESeriesUInt16>(CodeOf<ESeriesUInt16>())
                .Add<ESeriesInt16>(CodeOf<ESeriesInt16>())
                .Add<ESeriesUInt32>(CodeOf<ESeriesUInt32>())
                .Add<ESeriesInt32>(CodeOf<ESeriesInt32>())
                .Add<ESeriesUInt64>(CodeOf<ESeriesUInt64>())
                .Add<ESeriesInt64>(CodeOf<ESeriesInt64>())
                .Add<ESeriesFloat32>(CodeOf<ESeriesFloat32>())
                .Add<ESeriesFloat64>(CodeOf<ESeriesFloat64>())
                .Add<ESeriesString>(CodeOf<ESeriesString>())
                .Add<ESeriesMap>(CodeOf<ESeriesMap>())
                .Add<ESeriesArray>(CodeOf<ESeriesArray>())
                .Add<ESeriesTimeArray>(CodeOf<ESeriesTimeArray>())
                .Add<ESeriesDynamicArray>(CodeOf<ESeriesDynamicArray>())
                .Add<ESeriesRawData>(CodeOf<ESeriesRawData>())
                .Add<ESeriesXml>(CodeOf<ESeriesXml>())
                .Add<ESeriesJson>(CodeOf<ESeriesJson>());

        /// <summary>
        /// Reads the type code through reflection on each call. For example, ESeriesXml is marked
        /// TypeCode = 0x12, so this returns 18, the same as MessageValueType.Xml. A class without
        /// the attribute makes GetCustomAttribute return null, and reading TypeCode then throws
        /// NullReferenceException.
        /// </summary>
        private static byte CodeOf<TMessage>() where TMessage : ESeriesMessage =>
            typeof(TMessage).GetCustomAttribute<ESeriesMessageMetadataAttribute>().TypeCode;
    }
}
