/*
 * Starts a GNSS fix on the device over NFC and reports coordinates, a timeout or a failure as a
 * GNSSResult. CreateCommand sends a Configuration message to the GNSS manager carrying the
 * Activate key. IsCorrespondingResponse accepts an array reply containing a time-to-fix or Error
 * map, or a top-level Error map. ParseResponse reads latitude and longitude from the first array
 * element, and when reading throws, it classifies the device's error text.
 */
using System;
using System.Threading;
using Xamarin.Forms;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.Utility.Enumerations;
using Serilog;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;
using Pelvario.DeviceInstaller.Services.Clients.REST;
using System.Linq;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
    /// <summary>
    /// Error messages from device
    /// </summary>
    class GNSSErrors
    {
        /// <summary>
        /// This is matched with Contains against the lowercased device error text, so it must stay
        /// lowercase to match at all.
        /// </summary>
        public static string FixTimeout = @"gnss fix timeout";
    }

    /// <summary>
    /// Wrapper for GNSS results
    /// </summary>
    public class GNSSResult
    {
        /// <summary>
        /// enum of the status
        /// </summary>
        public GNSSTestStatus Status { get; set; }

        /// <summary>
        /// The Latitude
        /// </summary>
        public string Latitude { get; set; }

        /// <summary>
        /// The Longitude
        /// </summary>
        public string Longitude { get; set; }
    }

    /// <summary>
    /// Get the Global Navigation Satellite System (GNSS) coordinates
    /// </summary>
    public class GetGNSSFixJob : ESeriesCommandAndResponseJob<GNSSResult>
    {
        CancellationToken _cancellationToken;
        /// <summary>
        /// This overrides the per-attempt timeout to 300 seconds, which is five minutes.
        /// </summary>
        protected override TimeSpan AttemptTimeout => TimeSpan.FromSeconds(300);

        public GetGNSSFixJob(IESeriesNfcDevice device, CancellationToken cancellationToken) : base(device, cancellationToken)
        {
            _cancellationToken = cancellationToken;
        }

        protected override IESeriesRoutedMessage CreateCommand()
        {
            var routedMessage = ESeriesRoutedMessageFactory.Create();

            routedMessage.DeviceTimestamp = (ulong) DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            // Unlike the query jobs, this is a Configuration message, and its map key is Activate.
            routedMessage.MessageHeader.MessageType = MessageType.Configuration;
            routedMessage.MessageHeader.Class = Class.Middleware.GnssManager;
            routedMessage.MessageHeader.Interface = Interface.Middleware;
            routedMessage.MessageHeader.Component = Component.Default;
            routedMessage.MessageHeader.LocationNumber = 0xfe;
            routedMessage.MessageHeader.LocationPrefix = Location.Default;
            routedMessage.MessageHeader.Instance = 0xfe;

            var map = new ESeriesMap(key: MessageMapKey.Activate,
                                      value: new ESeriesTypedMessage(valueType: MessageValueType.Invalid,
                                                                      message: new ESeriesUInt32(0)));
            routedMessage.TypedMessage = new ESeriesTypedMessage(valueType: MessageValueType.Map, message: map);

            return routedMessage;
        }

        protected override bool IsCorrespondingResponse(IESeriesRoutedMessage message)
        {
            return IsCorrespondingResponse(message, out _);
        }

        bool IsCorrespondingResponse(IESeriesRoutedMessage message, out ESeriesArray eSeriesArray)
        {
            eSeriesArray = default;
            // Any exception while walking the body as an array lands in the catch block. That
            // block accepts the message only if its top-level value is a map keyed Error.
            try
            {

                message.BodyIs(out eSeriesArray);

                // One matching element is enough: the loop returns true on the first map keyed
                // GnssDiagnosticTimeToFix or Error, and returns false if none match.
                foreach (var innerMessage in eSeriesArray.Value as ESeriesMessage[])
                {
                    if ((innerMessage as ESeriesMap).KeyIs(MessageMapKey.GnssDiagnosticTimeToFix) || (innerMessage as ESeriesMap).KeyIs(MessageMapKey.Error))
                    {
                        return true;
                    }
                }
                return false;

            }
            catch (Exception)
            {
                if (message.TypedMessage.Message.Is(out ESeriesMap errorMap) && errorMap.KeyIs(MessageMapKey.Error))
                {
                    return true;
                }
                return false;
            }
        }

        bool IsCorrespondingMessageAnError(IESeriesRoutedMessage message, out ESeriesMap eSeriesMap)
        {
            eSeriesMap = default;

            return message.TypedMessage.Message.Is(out eSeriesMap)
                && eSeriesMap.KeyIs(MessageMapKey.Error);
        }

        protected override GNSSResult ParseResponse(IESeriesRoutedMessage message)
        {
            try
            {
                if (IsCorrespondingResponse(message, out var eSeriesArray))
                {

                    var innerMessages = eSeriesArray.Value as ESeriesMessage[];

                    // Acceptance only proves that some element carries time-to-fix or Error, so
                    // parsing also requires element 0 to be a GnssFixLatlon map holding an array.
                    // A reply like [{GnssFixLatlon: [51.5, -0.1]}, {GnssDiagnosticTimeToFix: ...}]
                    // succeeds, while one with the time-to-fix map first ends in Failure.
                    if (innerMessages != null && innerMessages[0].Is(out ESeriesMap innerMessage) && innerMessage.KeyIs(MessageMapKey.GnssFixLatlon) && ((ESeriesTypedMessage)innerMessage).Message.Is(out ESeriesArray innerArray))
                    {
                        var innerArrayMessages = innerArray.Value as object[];

                        if (innerArrayMessages != null)
                        {
                            // Latitude is taken from index 0 and longitude from index 1, and each
                            // is kept as its ToString text rather than as a number.
                            object lat = innerArrayMessages[0];
                            object lon = innerArrayMessages[1];

                            Log.Information($"Received coordinates : {lat} , {lon}");
                            return new GNSSResult {Status = GNSSTestStatus.Success, Latitude = lat.ToString(), Longitude = lon.ToString() };
                        }
                    }
                }
                Log.Error("Did not receive GNSS fix response");
                return new GNSSResult { Status = GNSSTestStatus.Failure }; ;
            }
            catch (Exception)
            {
                // Exceptions from the parse above land here. Only an Error map whose value is an
                // ESeriesString containing "gnss fix timeout" becomes Timeout, and every other
                // case becomes Failure.
                if (IsCorrespondingMessageAnError(message, out var eSeriesMap) && eSeriesMap.KeyIs(MessageMapKey.Error)
                    && ((ESeriesTypedMessage)eSeriesMap).Message.Is(out ESeriesString stringError))
                {
                    if (stringError.ToString().ToLower().Contains(GNSSErrors.FixTimeout))
                    {
                        Log.Error("GNSS fix timed out");
                        return new GNSSResult { Status = GNSSTestStatus.Timeout }; ;
                    }
                }

                return new GNSSResult { Status = GNSSTestStatus.Failure }; ;
            }
        }
    }
}
