/*
 * Builds and reads an analog-to-digital-converter request for one sensor over NFC. The constructor
 * converts the installer's sensor identifier into the device library's identifier, and that one
 * field drives both the command header and the response filter. CreateCommand addresses an
 * Activate request to that sensor, and IsCorrespondingResponse accepts only sensor-status messages
 * whose location, component and instance match. ParseResponse turns the array of keyed maps in the
 * matching reply into temperature, internal temperature and weight readings stamped with the
 * device's clock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Pelvario.DeviceInstaller.Core.Models;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;
using SyveVik.Devices.ESeries.Abstractions.Identifiers;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using SyveVik.Devices.ESeries.Util.CommonMessages;
using SyveVik.Devices.Utility.Enumerations;
using DeviceIdentifier = SyveVik.Devices.ESeries.Abstractions.Identifiers.DeviceIdentifier;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
    public class GetAnalogDataJob : ESeriesCommandAndResponseJob<IEnumerable<SensorReading>>
    {
        /// <summary>
        /// Library-form identifier of the sensor being queried; it is fixed at construction and
        /// read by both the command builder and the response filter, so the request and the
        /// accepted reply name the same sensor.
        /// </summary>
        private readonly DeviceIdentifier _sensorDeviceIdentifier;

        public GetAnalogDataJob(IESeriesNfcDevice device, Pelvario.DeviceInstaller.Core.Models.DeviceIdentifier sensorDeviceIdentifier,  CancellationToken cancellationToken) : base(device, cancellationToken)
        {
            // Each enum-valued field is mapped by its integer value, so a LocationPrefix or
            // Component whose integer is, say, 3 becomes the library entry whose value is 3; the
            // location number and instance are copied as they are.
            _sensorDeviceIdentifier = new DeviceIdentifier
            {
                Location = new LocationIdentifier((Enumeration)Enumeration.FromValue<Location>((int)sensorDeviceIdentifier.LocationPrefix), sensorDeviceIdentifier.LocationNumber),
                Component = (Enumeration)Enumeration.FromValue<Component>((int)sensorDeviceIdentifier.Component),
                Instance = sensorDeviceIdentifier.Instance
            };
        }

        /// <summary>
        /// Overrides the base attempt count, allowing up to six tries for this job.
        /// </summary>
        public override int NumAttempts => 6;

        protected override IESeriesRoutedMessage CreateCommand()
        {
            var command = ESeriesRoutedMessageFactory.Create();
            // Stamps the command with the current UTC time in Unix milliseconds.
            command.DeviceTimestamp = (ulong) DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            command.MessageHeader.MessageType = MessageType.Command;
            command.MessageHeader.Class = Class.Middleware.AnalogToDigitalConverterManager;
            command.MessageHeader.Interface = Interface.Middleware;
            command.MessageHeader.Component = _sensorDeviceIdentifier.Component;
            command.MessageHeader.LocationNumber = _sensorDeviceIdentifier.Location.LocationNumber;
            command.MessageHeader.LocationPrefix = _sensorDeviceIdentifier.Location.LocationPrefix;
            command.MessageHeader.Instance = _sensorDeviceIdentifier.Instance;
            // The body is a single-entry map keyed Activate with the library's default typed
            // message as its value.
            command.TypedMessage = new ESeriesTypedMessage(MessageValueType.Map, new ESeriesMap(MessageMapKey.Activate, ESeriesTypedMessage.Default));
            return command;
        }

        protected override bool IsCorrespondingResponse(IESeriesRoutedMessage message)
        {
            // Discards the array; the private overload below does the header and body checks.
            return IsCorrespondingResponse(message, out _);
        }

        protected override IEnumerable<SensorReading> ParseResponse(IESeriesRoutedMessage message)
        {
            // Both checks must pass: the reply must be a matching sensor status whose body is an
            // array, and its elements must read as maps; otherwise control falls through to the
            // exception at the end.
            if (IsCorrespondingResponse(message, out ESeriesArray arrayMessage) && arrayMessage.ElementsAre(out ESeriesMap[] maps))
            {
                var pingDeviceTimestamp = DateTimeOffset.FromUnixTimeMilliseconds((long) message.DeviceTimestamp).UtcDateTime;
                // A device clock reading earlier than the year 2000 is replaced with the current
                // local time, so a device with an unset clock still yields a usable reading time.
                if (pingDeviceTimestamp.Year < 2000)
                {
                    pingDeviceTimestamp = DateTime.Now;
                }
                
                var sensorStatuses = new List<SensorReading>();

                // Keys other than the three handled below are skipped, and a handled key whose
                // value has a different shape adds nothing, so the result may be empty.
                foreach (var map in maps)
                {
                    // Celsius and kilogram values arrive wrapped in a further map whose message
                    // holds the float, while internal temperature carries the float directly.
                    if (map.KeyIs(MessageMapKey.TemperatureCelsius) && map.MessageIs(out ESeriesMap sm))
                    {
                        if (sm.MessageIs(out ESeriesFloat32 messageFloat32))
                        {
                            sensorStatuses.Add(
                                new SensorReading.TemperatureCelsius
                                {
                                    DateUpdated = pingDeviceTimestamp,
                                    Value = messageFloat32.Value
                                }
                            );
                        }
                    }
                    else if (map.KeyIs(MessageMapKey.InternalTemperatureCelsius) && map.MessageIs(out ESeriesFloat32 messageFloat32))
                    {
                        sensorStatuses.Add(
                            new SensorReading.InternalTemperatureCelsius
                            {
                                DateUpdated = pingDeviceTimestamp,
                                Value = messageFloat32.Value
                            }
                        );
                    }
                    else if (map.KeyIs(MessageMapKey.Kilograms) && map.MessageIs(out ESeriesMap km))
                    {
                        if (km.MessageIs(out ESeriesFloat32 kilogramsFloat32))
                        {
                            sensorStatuses.Add(
                                new SensorReading.Kilograms
                                {
                                    DateUpdated = pingDeviceTimestamp,
                                    Value = kilogramsFloat32.Value
                                }
                            );
                        }
                    }
                }

                // Readings are returned ordered by SortOrder rather than in the order the device
                // sent them.
                return sensorStatuses.OrderBy(x => x.SortOrder).ToList();
            }
            
            throw new Exception($"Unable to parse response for {GetType().Name}.");
        }

        private bool IsCorrespondingResponse(IESeriesRoutedMessage message, out ESeriesArray eArray)
        {
            // Assigned first because the && chain can stop before BodyIs runs, and the out
            // parameter must still have a value; it stays null whenever a header check fails.
            eArray = null;
            
            return message.IsSensorStatus()
                   && message.MessageHeader.LocationNumber == _sensorDeviceIdentifier.Location.LocationNumber
                   && message.MessageHeader.LocationPrefix == _sensorDeviceIdentifier.Location.LocationPrefix
                   && message.MessageHeader.Component == _sensorDeviceIdentifier.Component
                   && message.MessageHeader.Instance == _sensorDeviceIdentifier.Instance
                   && message.BodyIs(out eArray);
        }
    }
}
