/*
 * Queries a device over NFC for its mote array and gathers each reported entry into Result as an
 * AclEntry. CreateCommand builds a middleware command for the SmipManager class that carries a
 * SmipGetMoteArray map key with a default value. Replies reach ProcessIncomingMessage, which
 * accepts map bodies keyed SmipGetMoteArray or SmipAdvertising and sets two flags. IsComplete and
 * DetermineIsSuccess read those flags, so collection ends on an empty array, on advertising
 * completing, or once every expected device has been seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Pelvario.DeviceInstaller.Core.Models;
using Pelvario.DeviceInstaller.Core.NFC.Models;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Values;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
    public class GetMoteArrayJob : ESeriesCommandAndResponsesJob<IList<AclEntry>>
    {
        /// <summary>
        /// Devices whose arrival lets the job finish early, matched against each entry's
        /// DeviceIdentifier with ==.
        /// </summary>
        private IEnumerable<DeviceIdentifier> ExpectedDevices { get; }
        
        /// <summary>
        /// Supplied by the caller, unlike jobs with a fixed attempt count.
        /// </summary>
        private int _numAttempts;
        public override int NumAttempts => _numAttempts;
        /// <summary>
        /// Set by an empty SmipGetMoteArray array and never cleared within this job.
        /// </summary>
        private bool _isEmptyResponseReceived;
        /// <summary>
        /// Set when an SmipAdvertising reply carries false; DetermineIsSuccess clears it again.
        /// </summary>
        private bool _isAdvertisingCompleteReceived;

        protected override TimeSpan AttemptTimeout => TimeSpan.FromSeconds(5);


        public GetMoteArrayJob(IESeriesNfcDevice device, IEnumerable<DeviceIdentifier> expectedDevices, int attempts, CancellationToken cancellationToken) 
            : base(device, cancellationToken)
        {
            // Rejected here because IsComplete enumerates this sequence on every check.
            if (expectedDevices is null) throw new ArgumentNullException(nameof(expectedDevices));
            
            _numAttempts = attempts;
            ExpectedDevices = expectedDevices;
        }

        #region Overrides of AsyncJob<IList<AclEntry>>

        protected override IList<AclEntry> CreateResult()
        {
            return new List<AclEntry>();
        }

        #endregion

        #region Overrides of ESeriesCommandAndResponsesJob<IList<AclEntry>>

        protected override IESeriesRoutedMessage CreateCommand()
        {
            var command = ESeriesRoutedMessageFactory.Create();
            command.DeviceTimestamp = (ulong) DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            command.MessageHeader.MessageType = MessageType.Command;
            command.MessageHeader.Class = Class.Middleware.SmipManager;
            command.MessageHeader.Interface = Interface.Middleware;
            command.MessageHeader.Component = Component.Default;
            command.MessageHeader.LocationNumber = 254;
            command.MessageHeader.LocationPrefix = Location.Default;
            command.MessageHeader.Instance = 254;
            command.TypedMessage = new ESeriesTypedMessage(MessageValueType.Map, new ESeriesMap(MessageMapKey.SmipGetMoteArray, ESeriesTypedMessage.Default));
            return command;
        }

        protected override bool IsCorrespondingResponse(IESeriesRoutedMessage message)
        {
            return IsCorrespondingResponse(message, out _);
        }

        /// <summary>
        /// An advertising-complete stop counts as failure, and the flag is cleared so a later call
        /// goes to the base rule; stops for other reasons always go to the base rule.
        /// </summary>
        protected override bool DetermineIsSuccess()
        {
            if (_isAdvertisingCompleteReceived)
            {
                _isAdvertisingCompleteReceived = false;
                return false;
            }

            return base.DetermineIsSuccess();
        }

        protected override bool IsComplete()
        {
            // Expected {A, B} with only A's entry in Result gives false until B's entry arrives.
            // An empty expected list makes All true, so the job is complete at the first check.
            return _isAdvertisingCompleteReceived || _isEmptyResponseReceived || ExpectedDevices.All(expected => Result.Any(actual => expected == actual.DeviceIdentifier));
        }

        protected override bool ProcessIncomingMessage(IESeriesRoutedMessage message)
        {
            if (!IsCorrespondingResponse(message, out var eMap))
            {
                return false;
            }

            if (eMap.KeyIs(MessageMapKey.SmipAdvertising))
            {
                if (!eMap.MessageIs<ESeriesBoolean>(out var eBoolean))
                {
                    return false;
                }

                // Inverted because true means advertising is still running; only a false value
                // ends collection.
                _isAdvertisingCompleteReceived = !eBoolean.Value;

                return true;
            }

            if (eMap.KeyIs(MessageMapKey.SmipGetMoteArray))
            {
                #region Validation

                if (!eMap.MessageIs<ESeriesArray>(out var eArray))
                {
                    return false;
                }

                // An empty array marks the end of the list, even if some expected devices were
                // never reported.
                if (eArray.Length == 0)
                {
                    _isEmptyResponseReceived = true;
                    return true;
                }

                // An entry must be a map array of exactly five elements: an 8-byte MAC array, then
                // component, location prefix, location number and instance, each an unsigned byte;
                // anything else throws instead of being skipped.
                if (eArray.Length != 5 || 
                    !eArray.ElementsAre(out ESeriesMap[] eMoteArrayEntryElements) || 
                    !eMoteArrayEntryElements[0].MessageIs(out ESeriesArray eMacAddressArray) || eMacAddressArray.Length != 8 || !eMacAddressArray.ElementsAre(out ESeriesUInt8[] eMacAddressArrayElements) ||
                    !eMoteArrayEntryElements[1].MessageIs(out ESeriesUInt8 eComponent) ||
                    !eMoteArrayEntryElements[2].MessageIs(out ESeriesUInt8 eLocationPrefix) ||
                    !eMoteArrayEntryElements[3].MessageIs(out ESeriesUInt8 eLocationNumber) ||
                    !eMoteArrayEntryElements[4].MessageIs(out ESeriesUInt8 eInstance)
                    )
                {
                    throw new Exception($"Unable to parse response for {GetType().Name}.");
                }

                #endregion

                var aclEntry = new AclEntry
                {
                    MacAddress = eMacAddressArrayElements.Select(x => x.Value).ToArray(),
                    DeviceIdentifier = new DeviceIdentifier
                    {
                        LocationPrefix = eLocationPrefix.Value,
                        LocationNumber = eLocationNumber.Value,
                        Component = eComponent.Value,
                        Instance = eInstance.Value
                    }
                };

                // Uses AclEntry's own equality, so an entry reported again is not added twice.
                if (!Result.Contains(aclEntry))
                {
                    Result.Add(aclEntry);
                }

                return true;
            }

            throw new Exception($"Unable to parse response for {GetType().Name}.");
        }

        #endregion

        /// <summary>
        /// Shared filter for both the base-class check and ProcessIncomingMessage; it also hands
        /// the map to the caller so it is not unpacked twice.
        /// </summary>
        private bool IsCorrespondingResponse(IESeriesRoutedMessage message, out ESeriesMap eMap)
        {
            return message.BodyIs(out eMap) && (eMap.KeyIs(MessageMapKey.SmipGetMoteArray) || eMap.KeyIs(MessageMapKey.SmipAdvertising));
        }
    }
}
