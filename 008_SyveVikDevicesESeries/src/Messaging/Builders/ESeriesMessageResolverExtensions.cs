/*
 * Builds XML and JSON data contract serializers for routed messages from a resolver. Each
 * serializer method starts from the same fixed list of known types, appends the caller's extra
 * types, and passes the list to the resolver's builder for IESeriesRoutedMessage. The wrapper
 * methods then place the result in the byte-array serializers, which handle the stream work.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Messages.Enumerations;
using SyveVik.Devices.ESeries.Abstractions.Messages.Headers;
using SyveVik.Devices.ESeries.Abstractions.Resolver;
using SyveVik.Devices.Utility.Enumerations;

namespace SyveVik.Devices.ESeries.Messaging.Builders
{
    /// <summary>
    /// Provides convenience methods for building data contract serializers, etc
    /// </summary>
    public static class ESeriesMessageResolverExtensions
    {
        public static DataContractSerializer CreateESeriesRoutedMessageSerializer(this IESeriesMessageResolver resolver,
            IEnumerable<Type> knownTypes = null)
        {
            // These are the concrete header, message and enumeration types the serializer must be
            // told about. Behind an interface-typed root, data contract serializers handle only
            // declared types and listed known types.
            var mainKnownTypes = new List<Type>
            {
                typeof(ESeriesTypedMessage),
                typeof(ESeriesMessageHeaderV1),
                typeof(ESeriesMessageHeaderV2),
                typeof(ESeriesServerHeader),
                typeof(Enumeration),
                typeof(InvalidMessageType),
                typeof(GenericEnum),
                typeof(UnknownName),
            };

            // Null adds nothing; extra types are appended after the base list as given, duplicates
            // included.
            if (knownTypes != null)
                mainKnownTypes.AddRange(knownTypes);

            return resolver.BuildDataContractSerializer<IESeriesRoutedMessage>(mainKnownTypes);
        }

        public static DataContractJsonSerializer CreateESeriesRoutedMessageJsonSerializer(
            this IESeriesMessageResolver resolver,
            IEnumerable<Type> knownTypes = null)
        {
            // Same list as the XML method, so a type added to one must be added to the other for
            // both formats to handle it.
            var mainKnownTypes = new List<Type>
            {
                typeof(ESeriesTypedMessage),
                typeof(ESeriesMessageHeaderV1),
                typeof(ESeriesMessageHeaderV2),
                typeof(ESeriesServerHeader),
                typeof(Enumeration),
                typeof(InvalidMessageType),
                typeof(GenericEnum),
                typeof(UnknownName),
            };

            if (knownTypes != null)
                mainKnownTypes.AddRange(knownTypes);

            return resolver.BuildDataContractJsonSerializer<IESeriesRoutedMessage>(mainKnownTypes);
        }

        public static ESeriesRoutedMessageDataContractSerializer CreateESeriesRoutedMessageDataContractSerializer(
            this IESeriesMessageResolver resolver,
            IEnumerable<Type> knownTypes = null)
        {
            // The caller's extra types pass through to the known-type list.
            var serializer = resolver.CreateESeriesRoutedMessageSerializer(knownTypes);
            var erdcs = new ESeriesRoutedMessageDataContractSerializer(serializer);
            return erdcs;
        }

        public static ESeriesRoutedMessageDataContractJsonSerializer CreateESeriesRoutedMessageDataContractJsonSerializer(
            this IESeriesMessageResolver resolver,
            IEnumerable<Type> knownTypes = null)
        {
            var serializer = resolver.CreateESeriesRoutedMessageJsonSerializer(knownTypes);
            var erdcs = new ESeriesRoutedMessageDataContractJsonSerializer(serializer);
            return erdcs;
        }
    }
}
