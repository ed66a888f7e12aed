/*
 * Adds a response phase to the send-and-reconnect step: after a successful send, it polls the
 * device until a subclass recognises a message and completes with it, keeping every received
 * message in ReceivedMessages. Subclasses choose matching messages through IsCorrespondingResponse
 * and build the result in TryCompleteWithIncomingMessage. They can also override
 * DetermineIsSuccess, whose value is stored in IsSuccess and returned.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Pelvario.DeviceInstaller.Core.Models;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using Serilog;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract
{
    public abstract class ESeriesSendAndReceiveJob<T> : ESeriesJob<T>
    {
        public bool IsSuccess { get; private set; }
        protected virtual TimeSpan ReceiveIntervalDelay { get; } = TimeSpan.FromSeconds(3);

        /// <summary>
        /// Created once in the constructor and only appended to, so messages from every call on
        /// this job instance accumulate, null entries included.
        /// </summary>
        public List<IESeriesRoutedMessage> ReceivedMessages { get; }

        public ESeriesSendAndReceiveJob(IESeriesNfcDevice device, CancellationToken cancellationToken) : base(device,
            cancellationToken)
        {
            ReceivedMessages = new List<IESeriesRoutedMessage>();
        }

        protected abstract bool IsCorrespondingResponse(IESeriesRoutedMessage message);

        protected sealed override bool TryExecute(out T result, CancellationToken cancellationToken)
        {
            result = default;

            // If sending or reconnecting fails, nothing is received and result stays at its
            // default.
            if (!SendAndReconnect()) return false;

            // The loop has no exit of its own: it ends only when a response completes the job or
            // when the token's cancellation throws.
            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var incomingMessages = Device.ReceiveAny();

                ReceivedMessages.AddRange(incomingMessages);

                foreach (var incomingMessage in incomingMessages)
                    if (incomingMessage != null)
                        try
                        {
                            Log.Information(
                                "Received message for {JobName}: {IncomingMessageType} {IncomingMessage}",
                                GetType().Name,
                                incomingMessage.TypedMessage.Type, incomingMessage.TypedMessage.Message);

                            if (IsCorrespondingResponse(incomingMessage))
                            {
                                Log.Information(
                                    "Found corresponding response for {JobName}: {IncomingMessageType} {IncomingMessage}",
                                    GetType().Name,
                                    incomingMessage.TypedMessage.Type, incomingMessage.TypedMessage.Message);

                                if (TryCompleteWithIncomingMessage(incomingMessage, out result, cancellationToken))
                                    return IsSuccess = DetermineIsSuccess();
                            }
                        }
                        catch (Exception e)
                        {
                            Log.Error(e, "Unable to validate response for {JobName}", GetType().Name);
                        }

                // Sleep does not watch the token, so cancellation can be noticed up to
                // ReceiveIntervalDelay (3 seconds by default) after it happens.
                Thread.Sleep(ReceiveIntervalDelay);
            }
        }

        protected abstract bool TryCompleteWithIncomingMessage(IESeriesRoutedMessage incomingMessage, out T result,
            CancellationToken cancellationToken);

        protected virtual bool DetermineIsSuccess()
        {
            return true;
        }
    }
}
