/*
 * Builds a command for the NFC manager or the proximity manager, chosen once at construction, with
 * the Deactivate key set to false. It also decides which replies belong to that command and
 * whether a reply carries a usable value. CreateCommand reads the class that the constructor
 * fixed. ParseResponse and the public IsCorrespondingResponse both call the private overload,
 * which checks the reply's map key.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Messages.Default;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using System;
using System.Threading;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.Utility.Enumerations;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;
using HelperClass = SyveVik.Devices.ESeries.Enumerations.Default;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
	public class ActivateJob : ESeriesCommandAndResponseJob<bool>
	{
		/// <summary>
		/// Set only in the constructor and read by every CreateCommand call as the header class.
		/// </summary>
		private HelperClass.Class _messageClass;

		/// <summary>
		/// Overrides the base job's settings: 30 s reconnect delay, 5 s receive interval, 10 s per
		/// attempt and 3 attempts.
		/// </summary>
		public override TimeSpan ReconnectDelay => TimeSpan.FromSeconds(30);
		protected override TimeSpan ReceiveIntervalDelay => TimeSpan.FromSeconds(5);
		protected override TimeSpan AttemptTimeout => TimeSpan.FromSeconds(10);
		public override int NumAttempts => 3;


		public ActivateJob(IESeriesNfcDevice device, string desiredManager, CancellationToken cancellationToken) : base(device, cancellationToken)
		{
			// Only an exact match with NfcJobConstants.ProximityManager selects the proximity
			// manager; any other string, null included, selects the NFC manager.
			_messageClass = (desiredManager == NfcJobConstants.ProximityManager) ? HelperClass.Class.Middleware.ProximityManager : HelperClass.Class.Middleware.NfcManager;
		}

		protected override IESeriesRoutedMessage CreateCommand()
		{
			var request = ESeriesRoutedMessageFactory.Create();

			request.DeviceTimestamp = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

			request.MessageHeader.MessageType = (HelperClass.MessageType.Command);
			request.MessageHeader.Class = (_messageClass);
			request.MessageHeader.Interface = (HelperClass.Interface.Middleware);
			request.MessageHeader.Component = (HelperClass.Component.Default);
			request.MessageHeader.LocationNumber = 0xFE;
			request.MessageHeader.LocationPrefix = (HelperClass.Location.Default);
			request.MessageHeader.Instance = 0xFE;

			// The body is a one-entry map: Deactivate with Bool false, where the deactivation job
			// sends true.
			request.TypedMessage = new ESeriesTypedMessage(HelperClass.MessageValueType.Map,
				new ESeriesMap(HelperClass.MessageMapKey.Deactivate,
					new ESeriesTypedMessage(HelperClass.MessageValueType.Bool, new ESeriesBoolean(false))));
			return request;
		}

		protected override bool IsCorrespondingResponse(IESeriesRoutedMessage message)
		{
			return IsCorrespondingResponse(message, out _);
		}

		protected override bool ParseResponse(IESeriesRoutedMessage message)
		{
			ESeriesString retVal = null;
			ESeriesMessage<bool> retValRawResponse = null;
			try
			{
				// A reply counts as parsed when its map value is an ESeriesString or a bool
				// message; the value itself is never inspected.
				if (IsCorrespondingResponse(message, out var valueMap) && valueMap.Message.Is(out retVal) ||
				    valueMap.Message.Is(out retValRawResponse))
				{
					return (retVal != null) || (retValRawResponse != null);
				}

				return false;
			}
			catch (Exception)
			{
				// Any failure is replaced by a plain exception naming the concrete job type, and
				// the original is not attached as an inner exception.
				throw new Exception($"Unable to parse response for {GetType().Name}.");
			}
		}

		private bool IsCorrespondingResponse(IESeriesRoutedMessage message, out ESeriesMap eMap)
		{
			eMap = null;
			// Matches a map body keyed by Version or by the Phenomenon keys MagnetPresent or
			// OpenClose; eMap hands that map on to ParseResponse.
			var isCorrespondingResponse = (message.BodyIs(out eMap) &&
			                               (eMap.KeyIs(MessageMapKey.Version) ||
			                                eMap.KeyIs<MessageMapKey.Phenomenon>(MessageMapKey.MagnetPresent) ||
			                                eMap.KeyIs<MessageMapKey.Phenomenon>(MessageMapKey.OpenClose)));
			return isCorrespondingResponse;
		}
	}
}
