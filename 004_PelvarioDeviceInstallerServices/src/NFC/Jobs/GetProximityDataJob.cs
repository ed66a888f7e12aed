/*
 * Asks one sensor, named by its location, component and instance, for its current proximity state
 * and turns the reply into a single sensor reading. The constructor converts the caller's
 * identifier into the device library's form once. CreateCommand addresses the request with it, and
 * IsCorrespondingResponse accepts only sensor-status messages whose header carries those same four
 * values. ParseResponse reuses the private matching overload to pull out the map keyed OpenClose,
 * LoadedUnloaded or MagnetPresent, whether it arrives alone or inside an array of maps, and reads
 * its boolean; a matched message it cannot read raises an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Pelvario.DeviceInstaller.Core.Models;
using SyveVik.Devices.ESeries.Abstractions.Identifiers;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using SyveVik.Devices.ESeries.Util.CommonMessages;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using DeviceIdentifier = SyveVik.Devices.ESeries.Abstractions.Identifiers.DeviceIdentifier;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
    public class GetProximityDataJob : ESeriesCommandAndResponseJob<IEnumerable<SensorReading>>
    {
        /// <summary>
        /// Target identifier in the device library's types, set once in the constructor and read by
        /// both command building and response matching, so requests and accepted replies name the
        /// same sensor.
        /// </summary>
        private readonly DeviceIdentifier _sensorDeviceIdentifier;

        /// <summary>
        /// Allows the base job two attempts.
        /// </summary>
        public override int NumAttempts => 2;

        public GetProximityDataJob(IESeriesNfcDevice device, Core.Models.DeviceIdentifier sensorDeviceIdentifier, CancellationToken cancellationToken) : base(device, cancellationToken)
        {
            if (sensorDeviceIdentifier != null)
            {
                // Each part is mapped by integer value: the prefix and component enums are cast to
                // int and looked up with Enumeration.FromValue, while location number and instance
                // are copied unchanged.
                _sensorDeviceIdentifier = new DeviceIdentifier
                {
                    Location = new LocationIdentifier((Location)global::SyveVik.Devices.Utility.Enumerations.Enumeration.FromValue<Location>((int)sensorDeviceIdentifier.LocationPrefix), sensorDeviceIdentifier.LocationNumber), 
                    Component = global::SyveVik.Devices.Utility.Enumerations.Enumeration.FromValue<Component>((int)sensorDeviceIdentifier.Component),
                    Instance = sensorDeviceIdentifier.Instance
                };
            }
            else
            {
                // With no identifier the job targets the default location and component, with
                // location number 254 and instance 254.
                _sensorDeviceIdentifier = new DeviceIdentifier
                {
                    Location = new LocationIdentifier(global::SyveVik.Devices.Utility.Enumerations.Enumeration.FromValue<Location>(Location.Default.Id), 254), 
                    Component = Component.Default,
                    Instance = 254
                };
            }
        }

        protected override IESeriesRoutedMessage CreateCommand()
        {
            var command = ESeriesRoutedMessageFactory.Create();

            // Stamps the command with the current UTC time in Unix milliseconds.
            command.DeviceTimestamp = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

            command.MessageHeader.MessageType = MessageType.Command;
            command.MessageHeader.Class = Class.Middleware.ProximityManager;
            command.MessageHeader.Interface = Interface.Middleware;
            // Header identity comes from _sensorDeviceIdentifier, the same four values
            // IsCorrespondingResponse later checks on replies.
            command.MessageHeader.Component = _sensorDeviceIdentifier.Component;
            command.MessageHeader.LocationNumber = _sensorDeviceIdentifier.Location.LocationNumber;
            command.MessageHeader.Instance = _sensorDeviceIdentifier.Instance;
            command.MessageHeader.LocationPrefix = _sensorDeviceIdentifier.Location.LocationPrefix;

            // The body is a map whose single key, RequestData, carries the default typed value.
            command.TypedMessage = new ESeriesTypedMessage(MessageValueType.Map,
                new ESeriesMap(MessageMapKey.RequestData, ESeriesTypedMessage.Default));

            return command;
        }

        protected override bool IsCorrespondingResponse(IESeriesRoutedMessage message)
        {
            // Discards the found map; the base job only needs the yes-or-no answer.
            return IsCorrespondingResponse(message, out _);
        }

        protected override IEnumerable<SensorReading> ParseResponse(IESeriesRoutedMessage message)
        {
            if (IsCorrespondingResponse(message, out var eMap))
            {
                var dateUpdated = DateTimeOffset.FromUnixTimeMilliseconds((long)message.DeviceTimestamp).UtcDateTime;

                // Treats an implausible device clock as unset: a timestamp of 0 decodes to the
                // Unix epoch, whose year is below 2000, so local current time is used instead.
                if (dateUpdated.Year < 2000)
                {
                    dateUpdated = DateTime.Now;
                }

                // Keys are tried in this order; a known key whose value is not an ESeriesBoolean
                // falls through to the later checks and finally to the exception.
                if (eMap.KeyIs(MessageMapKey.OpenClose) && eMap.MessageIs<ESeriesBoolean>(out var value))
                {
                    return new SensorReading.OpenClose[]
                    {
                        new SensorReading.OpenClose
                        {
                            DateUpdated = dateUpdated,
                            Value = value.Value
                        }
                    };
                }

                if (eMap.KeyIs(MessageMapKey.LoadedUnloaded) && eMap.MessageIs<ESeriesBoolean>(out var value2))
                {
                    return new SensorReading.LoadedEmpty[]
                    {
                        new SensorReading.LoadedEmpty
                        {
                            DateUpdated = dateUpdated,
                            Value = value2.Value
                        }
                    };
                }

                // A MagnetPresent reply is reported as an OpenClose reading with the same boolean.
                if (eMap.KeyIs(MessageMapKey.MagnetPresent) && eMap.MessageIs<ESeriesBoolean>(out var value3))
                {
                    return new SensorReading.OpenClose[]
                    {
                        new SensorReading.OpenClose
                        {
                            DateUpdated = dateUpdated,
                            Value = value3.Value
                        }
                    };
                }
            }

            throw new Exception($"Unable to parse response for {GetType().Name}.");
        }
        /// <summary>
        /// Matches header identity first, then body shape: either a single map with a known key, or
        /// an array of maps from which the first map with a known key is taken.
        /// </summary>
        private bool IsCorrespondingResponse(IESeriesRoutedMessage message, out ESeriesMap eMap)
        {
            eMap = null;

            // All four header values must equal the target's, so a status from another sensor is
            // rejected even when its body matches.
            if (message.IsSensorStatus() && message.MessageHeader.Component == _sensorDeviceIdentifier.Component
                                         && message.MessageHeader.LocationPrefix == _sensorDeviceIdentifier.Location.LocationPrefix
                                         && message.MessageHeader.Instance == _sensorDeviceIdentifier.Instance
                                         && message.MessageHeader.LocationNumber == _sensorDeviceIdentifier.Location.LocationNumber)
            {
                if (!message.BodyIs(out eMap) || !IsCorrespondingMap(eMap))
                {
                    // Fallback when the body is not a map or is a map with an unknown key; this
                    // reassigns eMap, so a non-matching single map is never returned.
                    if (message.BodyIs(out ESeriesArray eArray) && eArray.ElementsAre(out ESeriesMap[] eMaps))
                    {
                        // Example: an array of a map with another key followed by an OpenClose map
                        // yields the OpenClose map and true; an array without a known key leaves
                        // eMap null and returns false.
                        return (eMap = eMaps.FirstOrDefault(IsCorrespondingMap)) != null;
                    }

                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// This key list governs both which replies match and which maps ParseResponse can read.
        /// </summary>
        private bool IsCorrespondingMap(ESeriesMap eMap)
        {
            return eMap.KeyIs(MessageMapKey.OpenClose)
                || eMap.KeyIs(MessageMapKey.LoadedUnloaded)
                || eMap.KeyIs(MessageMapKey.MagnetPresent);
        }
    }
}
