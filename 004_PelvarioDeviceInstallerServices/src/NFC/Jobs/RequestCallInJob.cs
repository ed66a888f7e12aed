/*
 * Sends a command that activates the modem manager and reduces its reply to a status string. The
 * reply must be an array of maps; when its first map is keyed CallFailure, the boolean text in
 * that map decides between success and a failure text drawn from the second map. Every other reply
 * is logged and reported as the failure value. Outcomes are RequestCallInResult values, except
 * that an unrecognised failure text is returned as received.
 */
using System;
using System.Linq;
using System.Threading;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;
using Serilog;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
    internal class RequestCallInErrors
    {
        public static string CannotCallIn = "call failure";
    }

    /// <summary>
    /// String outcomes returned by RequestCallInJob.ParseResponse.
    /// </summary>
    public class RequestCallInResult
    {
        public static string Success = "success";
        public static string CallInError = "call in error";
        public static string Failure = "failure";
    }

    public class RequestCallInJob : ESeriesCommandAndResponseJob<string>
    {
        private CancellationToken _cancellationToken;

        /// <summary>
        /// Sets this job's attempt timeout to 150 seconds.
        /// </summary>
        protected override TimeSpan AttemptTimeout => TimeSpan.FromSeconds(150);

        public RequestCallInJob(IESeriesNfcDevice device, CancellationToken cancellationToken) : base(device, cancellationToken)
        {
            _cancellationToken = cancellationToken;
        }

        protected override IESeriesRoutedMessage CreateCommand()
        {
            var command = ESeriesRoutedMessageFactory.Create();

            command.DeviceTimestamp = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

            command.MessageHeader.MessageType = MessageType.Command;
            command.MessageHeader.Class = Class.Middleware.ModemManager;
            command.MessageHeader.Interface = Interface.Middleware;
            // Fixed default addressing, not tied to a particular sensor: default component and
            // location, location number 254, instance 254.
            command.MessageHeader.Component = Component.Default;
            command.MessageHeader.LocationNumber = 254;
            command.MessageHeader.LocationPrefix = Location.Default;
            command.MessageHeader.Instance = 254;

            // The body is a map with key Activate and a true boolean value.
            command.TypedMessage = new ESeriesTypedMessage(MessageValueType.Map,
                new ESeriesMap(MessageMapKey.Activate, new ESeriesTypedMessage(MessageValueType.Bool, new ESeriesBoolean(true))));

            return command;
        }

        protected override bool IsCorrespondingResponse(IESeriesRoutedMessage message)
        {
            return IsCorrespondingResponse(message, out _);
        }

        private bool IsCorrespondingResponse(IESeriesRoutedMessage message, out ESeriesArray eSeriesArray)
        {
            eSeriesArray = null;

            // A reply matches only when its body is an array whose element type is Map; no header
            // fields are checked.
            return message.BodyIs(out eSeriesArray) && eSeriesArray.ElementType == MessageValueType.Map;
        }

        protected override string ParseResponse(IESeriesRoutedMessage message)
        {
            if (IsCorrespondingResponse(message, out var eSeriesArray) && eSeriesArray.IsMapArray())
            {
                // Only the first element is inspected for the CallFailure key; replies starting
                // with any other map end in the failure result.
                if (eSeriesArray.Value is object[] maps && maps.Any())
                {
                    var firstMap = maps[0] as ESeriesMap;
                    if (firstMap != null && firstMap.Key == MessageMapKey.CallFailure)
                    {
                        // The first map's message text is parsed as a boolean; bool.TryParse
                        // ignores case, so "True" gives true, while text that does not parse
                        // leaves the flag false and leads to Success.
                        bool.TryParse((maps[0] as ESeriesMap)?.Message.ToString(), out bool callFailureHasError);

                        if(callFailureHasError)
                        {
                            var callFailureIntent = (maps[1] as ESeriesMap)?.Message.ToString();
                            // The lowercased comparison makes "Call In Error" match the lowercase
                            // constant, which is returned in its canonical form.
                            if (callFailureIntent.ToLower() == RequestCallInResult.CallInError)
                                return RequestCallInResult.CallInError;

                            // Any other failure text from the second map is passed to the caller
                            // unchanged.
                            return callFailureIntent;
                        }

                        return RequestCallInResult.Success;

                    }
                }
            }

            // Reached for non-matching replies and for arrays whose first map is not keyed
            // CallFailure.
            Log.Error("Did not get response for CallStatisticsJob");
            return RequestCallInResult.Failure;
        }
    }
}
