/*
 * Builds a command to the NFC manager whose body maps the Deactivate key to Bool true; it has no
 * response parsing of its own and leaves delivery to the base command job.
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
	public class DeactivateJob : ESeriesCommandJob
	{
		public DeactivateJob(IESeriesNfcDevice device, CancellationToken cancellationToken) : base(device, cancellationToken)
		{
		}

		protected override IESeriesRoutedMessage CreateCommand()
		{
			var request = ESeriesRoutedMessageFactory.Create();

			request.DeviceTimestamp = (ulong) DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

			request.MessageHeader.MessageType = (HelperClass.MessageType.Command);
			// Always the NFC manager, whereas the activation job can also target the proximity
			// manager.
			request.MessageHeader.Class = (HelperClass.Class.Middleware.NfcManager);
			request.MessageHeader.Interface = (HelperClass.Interface.Middleware);
			request.MessageHeader.Component = (HelperClass.Component.Default);
			request.MessageHeader.LocationNumber = 0xFE;
			request.MessageHeader.Instance = 0xFE;
			request.MessageHeader.LocationPrefix = (HelperClass.Location.Default);

			// This is the same key the activation job sends, but with true instead of false, and
			// that boolean is the only payload difference between them.
			request.TypedMessage = new ESeriesTypedMessage(HelperClass.MessageValueType.Map,
				new ESeriesMap(HelperClass.MessageMapKey.Deactivate,
					new ESeriesTypedMessage(HelperClass.MessageValueType.Bool, new ESeriesBoolean(true))));
			return request;
		}
	}
}
