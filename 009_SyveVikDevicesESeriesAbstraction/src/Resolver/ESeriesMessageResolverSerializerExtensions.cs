using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using SyveVik.Devices.ESeries.Abstractions.Messages;

namespace SyveVik.Devices.ESeries.Abstractions.Resolver
{
    /// <summary>
    /// Data contract serializers that know the resolver's message types and both routed-message
    /// versions.
    /// </summary>
    public static class ESeriesMessageResolverSerializerExtensions
    {
        private static readonly Type[] _routedMessageTypes = { typeof(ESeriesRoutedMessageV1), typeof(ESeriesRoutedMessageV2) };

        /// <summary>
        /// An XML data contract serializer of <typeparamref name="T"/> knowing
        /// <paramref name="knownTypes"/>, the resolver's message types and the routed messages.
        /// </summary>
        public static DataContractSerializer BuildDataContractSerializer<T>(this IESeriesMessageResolver resolver, IEnumerable<Type> knownTypes) =>
            new DataContractSerializer(typeof(T), knownTypes.Concat(resolver.MessageTypes).Concat(_routedMessageTypes).Distinct());

        /// <summary>
        /// A JSON data contract serializer of <typeparamref name="T"/> knowing
        /// <paramref name="knownTypes"/>, the resolver's message types and the routed messages.
        /// </summary>
        public static DataContractJsonSerializer BuildDataContractJsonSerializer<T>(this IESeriesMessageResolver resolver, IEnumerable<Type> knownTypes) =>
            new DataContractJsonSerializer(typeof(T), knownTypes.Concat(resolver.MessageTypes).Concat(_routedMessageTypes).Distinct());
    }
}
