/*
 * Builds a command to the SMIP manager whose body maps the MeshNetworkFormingMode key to Bool
 * true; it takes no parameters and leaves delivery to the base command job.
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
	public class EnableNetworkFormingModeJob : ESeriesCommandJob
	{
		public EnableNetworkFormingModeJob(IESeriesNfcDevice device, CancellationToken cancellationToken) : base(device, cancellationToken)
		{
		}

		protected override IESeriesRoutedMessage CreateCommand()
		{
			var request = ESeriesRoutedMessageFactory.Create();

			// The timestamp is taken at build time, so a request built again later gets a new
			// value.
			request.DeviceTimestamp = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

			// This job uses the Command type, whereas the ACL jobs sent to the same SMIP manager
			// use Configuration.
			request.MessageHeader.MessageType = (HelperClass.MessageType.Command);
			request.MessageHeader.Class = (HelperClass.Class.Middleware.SmipManager);
			request.MessageHeader.Interface = (HelperClass.Interface.Middleware);
			request.MessageHeader.Component = (HelperClass.Component.Default);
			request.MessageHeader.LocationNumber = 0xFE;
			request.MessageHeader.Instance = 0xFE;
			request.MessageHeader.LocationPrefix = (HelperClass.Location.Default);

			// Only true is ever placed here; this job has no parameter for sending false.
			request.TypedMessage = new ESeriesTypedMessage(HelperClass.MessageValueType.Map,
				new ESeriesMap(HelperClass.MessageMapKey.MeshNetworkFormingMode,
					new ESeriesTypedMessage(HelperClass.MessageValueType.Bool, new ESeriesBoolean(true))));

			return request;
		}
	}
}
