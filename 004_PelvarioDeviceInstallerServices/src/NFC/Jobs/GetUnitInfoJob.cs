/*
 * Sends a get-unit-information command and gathers the unit info carried by one or more replies
 * into a list. Replies are recognised by the SystemGetUnitInformation map key alone, with no
 * header check. Each accepted reply must hold an array of exactly three strings, which becomes a
 * UnitInfo added to Result unless an equal entry is already there. IsComplete hands the list to a
 * predicate; constructors without one supply "any entry collected", so by default one reply is
 * enough.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Pelvario.DeviceInstaller.Core.NFC.Models;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;
using SyveVik.Devices.ESeries.Abstractions.Identifiers;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
    public class GetUnitInfoJob : ESeriesCommandAndResponsesJob<IList<UnitInfo>>
    {
        /// <summary>
        /// Predicate over the unit info collected so far; IsComplete returns its answer.
        /// </summary>
        public delegate bool OnIsComplete(IList<UnitInfo> unitInfo);

        private readonly OnIsComplete _isComplete;
        /// <summary>
        /// Stays null when no identifier is given; CreateCommand then substitutes default
        /// addressing.
        /// </summary>
        private readonly DeviceIdentifier _deviceIdentifier;

        public override int NumAttempts => 2;

        public GetUnitInfoJob(IESeriesNfcDevice device, Core.Models.DeviceIdentifier deviceIdentifier, OnIsComplete isComplete, CancellationToken cancellationToken) : base(device, cancellationToken)
        {
            _isComplete = isComplete;

            if (deviceIdentifier != null)
            {
                _deviceIdentifier = new DeviceIdentifier
                {
                    Location = new LocationIdentifier((Location)global::SyveVik.Devices.Utility.Enumerations.Enumeration.FromValue<Location>((int)deviceIdentifier.LocationPrefix), deviceIdentifier.LocationNumber),
                    Component = global::SyveVik.Devices.Utility.Enumerations.Enumeration.FromValue<Component>((int)deviceIdentifier.Component),
                    Instance = deviceIdentifier.Instance
                };
            }
        }

        /// <summary>
        /// Leaves the target unset, so the command uses the default identifier.
        /// </summary>
        public GetUnitInfoJob(IESeriesNfcDevice device, OnIsComplete isComplete, CancellationToken cancellationToken) : this(device, null, isComplete, cancellationToken)
        {
        
        }

        /// <summary>
        /// Supplies the default predicate, true once at least one entry is in the list.
        /// </summary>
        public GetUnitInfoJob(IESeriesNfcDevice device, Core.Models.DeviceIdentifier deviceIdentifier, CancellationToken cancellationToken) : this(device, deviceIdentifier, unitInfo => unitInfo.Any(), cancellationToken)
        {
          
        }

        public GetUnitInfoJob(IESeriesNfcDevice device, CancellationToken cancellationToken)
            : this(device, unitInfo => unitInfo.Any(), cancellationToken)
        {

        }

        /// <summary>
        /// Returns a new empty list as the job's starting result.
        /// </summary>
        protected override IList<UnitInfo> CreateResult()
        {
            return new List<UnitInfo>();
        }

        protected override IESeriesRoutedMessage CreateCommand()
        {
            // Fallback addressing: default component and location, location number 254, instance
            // 254.
            var deviceIdentifier = _deviceIdentifier ?? new DeviceIdentifier 
                { 
                    Component = Component.Default,
                    Location = new LocationIdentifier(Location.Default, 254),
                    Instance = 254 
                };

            var command = ESeriesRoutedMessageFactory.Create();

            command.DeviceTimestamp = (ulong) DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

            command.MessageHeader.MessageType = MessageType.Command;
            command.MessageHeader.Class = Class.NA;
            command.MessageHeader.Interface = Interface.Application;
            command.MessageHeader.Component = deviceIdentifier.Component;
            command.MessageHeader.LocationNumber = deviceIdentifier.Location.LocationNumber;
            command.MessageHeader.LocationPrefix = deviceIdentifier.Location.LocationPrefix;
            command.MessageHeader.Instance = deviceIdentifier.Instance;

            command.TypedMessage = new ESeriesTypedMessage(MessageValueType.Map,
                new ESeriesMap(MessageMapKey.SystemGetUnitInformation, ESeriesTypedMessage.Default));

            return command;
        }
        protected override bool IsCorrespondingResponse(IESeriesRoutedMessage message)
        {
            return IsCorrespondingResponse(message, out _);
        }

        protected override bool ProcessIncomingMessage(IESeriesRoutedMessage message)
        {
            // All of the conditions must hold; a reply with the right key but another shape, such
            // as two strings or a non-string element, reaches the exception below rather than
            // returning false.
            if (IsCorrespondingResponse(message, out var eMap) && eMap.Message.Is(out ESeriesArray eArray) && eArray.Length == 3 && eArray.ElementsAre(out ESeriesString[] eValues))
            {
                // The three strings are passed in array order, together with the identifier
                // ParseDeviceIdentifier derives from the message.
                var unitInfo = new UnitInfo(eValues[0].Value, eValues[1].Value, eValues[2].Value, ParseDeviceIdentifier(message));

                // List.Contains compares with UnitInfo's Equals, so a repeated reply adds nothing
                // yet still counts as processed.
                if (!Result.Contains(unitInfo))
                {
                    Result.Add(unitInfo);
                }

                return true;
            }

            throw new Exception($"Unable to parse response for {GetType().Name}.");
        }

        private bool IsCorrespondingResponse(IESeriesRoutedMessage message, out ESeriesMap eMap)
        {
            eMap = null;

            // Only the body's map key is checked, so a reply from any device answering this
            // command is accepted.
            return message.BodyIs(out eMap) && eMap.KeyIs(MessageMapKey.SystemGetUnitInformation);
        }

        protected override bool IsComplete()
        {
            // Re-evaluated against the current list; for the default predicate, an empty list
            // gives false.
            return _isComplete(Result);
        }
    }
}
