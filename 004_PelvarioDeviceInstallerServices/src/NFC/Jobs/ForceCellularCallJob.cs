/*
 * Builds a configuration message to the modem manager whose body maps the Activate key to a UInt32
 * zero tagged with the Invalid value type; it takes no parameters and has no response handling of
 * its own.
 */
using System;
using System.Threading;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using SyveVik.Devices.Utility.Enumerations;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;
using HelperClass = SyveVik.Devices.ESeries.Enumerations.Default;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
	public class ForceCellularCallJob : ESeriesCommandJob
	{
		public ForceCellularCallJob(IESeriesNfcDevice device, CancellationToken cancellationToken) : base(device, cancellationToken)
		{
		}

		protected override IESeriesRoutedMessage CreateCommand()
		{
			var request = ESeriesRoutedMessageFactory.Create();

			request.DeviceTimestamp = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

			// This modem-manager request uses the Configuration message type, not Command.
			request.MessageHeader.MessageType = (HelperClass.MessageType.Configuration);
			request.MessageHeader.Class = (HelperClass.Class.Middleware.ModemManager);
			request.MessageHeader.Interface = (HelperClass.Interface.Middleware);
			request.MessageHeader.Component = (HelperClass.Component.Default);
			request.MessageHeader.LocationNumber = 0xFE;
			request.MessageHeader.Instance = 0xFE;
			request.MessageHeader.LocationPrefix = (HelperClass.Location.Default);

			// The typed wrapper is tagged MessageValueType.Invalid and wraps an ESeriesUInt32
			// holding 0; both go into the map exactly as built.
			request.TypedMessage = new ESeriesTypedMessage(HelperClass.MessageValueType.Map,
				new ESeriesMap(HelperClass.MessageMapKey.Activate,
					new ESeriesTypedMessage(HelperClass.MessageValueType.Invalid, new ESeriesUInt32(0))));

			return request;
		}
	}
}
