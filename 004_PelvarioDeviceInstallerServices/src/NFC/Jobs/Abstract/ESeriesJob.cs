/*
 * Shared base for jobs that drive an IESeriesNfcDevice: a subclass supplies the outgoing message
 * through CreateCommand, SendAndReconnect logs and sends it and then waits for the device to
 * reconnect, and ParseDeviceIdentifier turns the header of a received message into a
 * DeviceIdentifier. All sends and waits go through the Device given at construction.
 */
using System;
using System.Threading;
using Pelvario.DeviceInstaller.Core.Models;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Extensions;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.Utility.Enumerations;
using Serilog;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract
{
    public abstract class ESeriesJob<T> : NfcJob<T>
    {
        /// <summary>
        /// Written as the header LocationNumber and Instance of every command built by the shown
        /// jobs.
        /// </summary>
        internal const byte OutgoingLocationNumber = 0xFE;

        internal const byte OutgoingInstance = 0xFE;
        public IESeriesNfcDevice Device { get; }

        public virtual TimeSpan ReconnectDelay { get; } = TimeSpan.FromSeconds(5);

        protected ESeriesJob(IESeriesNfcDevice device, CancellationToken cancellationToken) : base(cancellationToken)
        {
            Device = device;
        }

        protected abstract IESeriesRoutedMessage CreateCommand();

        protected bool SendAndReconnect()
        {
            var message = CreateCommand();

            Log.Information(
                "Sending message for {JobName}: {OutgoingMessageType} {OutgoingMessage}", GetType().Name,
                message.TypedMessage.Type, message.TypedMessage.Message);

            // A refused send fails at once, without waiting on Reconnected.
            if (!Device.Send(message))
            {
                Log.Warning("Unable to send message for {JobName}", GetType().Name);
                return false;
            }

            // Waits up to ReconnectDelay (5 seconds unless overridden) on the device's Reconnected
            // handle and returns what that wait returns.
            return Device.Reconnected.WaitOne(ReconnectDelay);
        }

        protected DeviceIdentifier ParseDeviceIdentifier(IESeriesRoutedMessage incomingMessage)
        {
            // LocationNumber is not checked; if any of the other three header parts is missing,
            // the call throws instead of returning a partial identifier.
            if (incomingMessage?.MessageHeader?.Component == null ||
                incomingMessage?.MessageHeader?.Instance == null ||
                incomingMessage?.MessageHeader?.LocationPrefix == null)
                throw new Exception("Unable to parse device identifier from incoming message");

            return new DeviceIdentifier
            {
                Component = (byte)incomingMessage.MessageHeader.Component.Id,
                Instance = (byte)incomingMessage.MessageHeader.Instance,
                LocationPrefix = (byte)incomingMessage.MessageHeader.LocationPrefix.Id,
                LocationNumber = incomingMessage.MessageHeader.LocationNumber
            };
        }
    }
}
