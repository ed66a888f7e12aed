/*
 * Builds a command to the system manager whose body is a map holding only the Clear key with a
 * default typed value; the job takes nothing beyond the device and cancellation token and leaves
 * delivery to the base command job.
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
	public class ClearJob : ESeriesCommandJob
	{
		public ClearJob(IESeriesNfcDevice device, CancellationToken cancellationToken) : base(device, cancellationToken)
		{
		}

		protected override IESeriesRoutedMessage CreateCommand()
		{
			var request = ESeriesRoutedMessageFactory.Create();

			// The current UTC time in Unix milliseconds is read on each CreateCommand call, so
			// every request built carries its own build time.
			request.DeviceTimestamp = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

			request.MessageHeader.MessageType = (HelperClass.MessageType.Command);
			request.MessageHeader.Class = (HelperClass.Class.Middleware.SystemManager);
			request.MessageHeader.Interface = (HelperClass.Interface.Middleware);
			request.MessageHeader.Component = (HelperClass.Component.Default);
			request.MessageHeader.LocationNumber = 0xFE;
			request.MessageHeader.Instance = 0xFE;
			request.MessageHeader.LocationPrefix = (HelperClass.Location.Default);

			// Clear takes no argument, so ESeriesTypedMessage.Default fills the map's value slot.
			request.TypedMessage = new ESeriesTypedMessage(HelperClass.MessageValueType.Map,
				new ESeriesMap(HelperClass.MessageMapKey.Clear,
					ESeriesTypedMessage.Default));

			return request;
		}
	}
}
