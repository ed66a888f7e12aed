/*
 * Builds a configuration message to the SMIP manager whose body maps the AddAclEntry key to a
 * uint8 array holding the MAC address bytes given at construction, leaving delivery to the base
 * command job.
 */
using System.Linq;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Messages.Default;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using System;
using System.Threading;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.Utility.Enumerations;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;
using HelperClass = SyveVik.Devices.ESeries.Enumerations.Default;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
	public class AddAclEntryJob : ESeriesCommandJob
	{
		/// <summary>
		/// Keeps the caller's array rather than a copy, so changes the caller makes before
		/// CreateCommand runs show up in the message.
		/// </summary>
		private readonly byte[] _macAddress;

		public AddAclEntryJob(IESeriesNfcDevice device, byte[] macAddress, CancellationToken cancellationToken) : base(device, cancellationToken)
		{
			_macAddress = macAddress;
		}

		protected override IESeriesRoutedMessage CreateCommand()
		{
			var request = ESeriesRoutedMessageFactory.Create();

			request.DeviceTimestamp = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

			request.MessageHeader.MessageType = (HelperClass.MessageType.Configuration);
			request.MessageHeader.Class = (HelperClass.Class.Middleware.SmipManager);
			request.MessageHeader.Interface = (HelperClass.Interface.Middleware);
			request.MessageHeader.Component = (HelperClass.Component.Default);
			request.MessageHeader.LocationNumber = 0xFE;
			request.MessageHeader.Instance = 0xFE;
			request.MessageHeader.LocationPrefix = (HelperClass.Location.Default);

			// Each byte becomes one UInt8 element in order, so a six-byte address gives six
			// elements; the length is never checked, and a null address makes Select throw
			// ArgumentNullException here, not in the constructor.
			request.TypedMessage = new ESeriesTypedMessage(HelperClass.MessageValueType.Map,
				new ESeriesMap(MessageMapKey.AddAclEntry,
					new ESeriesTypedMessage(HelperClass.MessageValueType.Array,
						new ESeriesArray(HelperClass.MessageValueType.Uint8,
							_macAddress.Select(x => new ESeriesUInt8(x))))));

			return request;
		}
	}
}
