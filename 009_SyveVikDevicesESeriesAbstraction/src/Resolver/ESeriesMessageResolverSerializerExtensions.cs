using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace SyveVik.Devices.ESeries.Abstractions.Resolver
{
    /// <summary>
    /// Data contract serializers that know the resolver's message types.
    /// </summary>
    public static class ESeriesMessageResolverSerializerExtensions
    {
        /// <summary>
        /// An XML data contract serializer of <typeparamref name="T"/> knowing
        /// <paramref name="knownTypes"/> and the resolver's message types.
        /// </summary>
        public static DataContractSerializer BuildDataContractSerializer<T>(this IESeriesMessageResolver resolver, IEnumerable<Type> knownTypes) =>
            new DataContractSerializer(typeof(T), knownTypes.Concat(resolver.MessageTypes).Distinct());

        /// <summary>
        /// A JSON data contract serializer of <typeparamref name="T"/> knowing
        /// <paramref name="knownTypes"/> and the resolver's message types.
        /// </summary>
        public static DataContractJsonSerializer BuildDataContractJsonSerializer<T>(this IESeriesMessageResolver resolver, IEnumerable<Type> knownTypes) =>
            new DataContractJsonSerializer(typeof(T), knownTypes.Concat(resolver.MessageTypes).Distinct());
    }
}
