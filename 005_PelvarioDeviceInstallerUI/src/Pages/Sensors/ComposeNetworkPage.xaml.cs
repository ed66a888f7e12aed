using System;
using System.IO;
using System.Linq;
using Pelvario.DeviceInstaller.Core.NFC.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelvario.DeviceInstaller.UI.Pages.Sensors
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ComposeNetworkPage : ContentPage
	{
		/*****************************************************************************
		 * Nested Types
		 */
		/// <summary>
		/// Creates instances of the <see cref="ComposeNetworkPage"/> class.
		/// </summary>
		/// <param name="deviceSerialNumber">Serial number of the device.</param>
		public delegate ComposeNetworkPage Factory(string deviceSerialNumber);

		/*****************************************************************************
		 * Read-Only Instance Fields
		 */
		private readonly SetUpNetworkPage.Factory _setUpNetworkPageFactory;

		/*****************************************************************************
		 * Constructors
		 */
		/// <summary>
		/// Creates an instance of the <see cref="ComposeNetworkPage"/> class.
		/// </summary>
		/// <param name="setUpNetworkPageFactory">Creates instances of the <see cref="SetUpNetworkPage"/> type.</param>
		/// <param name="deviceSerialNumber">Serial number of the device.</param>
		public ComposeNetworkPage(SetUpNetworkPage.Factory setUpNetworkPageFactory, string deviceSerialNumber)
		{
			DeviceSerialNumber = deviceSerialNumber;
			_setUpNetworkPageFactory = setUpNetworkPageFactory;
			InitializeComponent();
			// Starts the editor with three sample lines in the expected format.
			_editor.Text = "E5 E5BY23418 05 00 18 00\r\n401 W401AD016363 06 00 08 00\r\n415 W415AZ015039 08 00 06 00";
		}

		/*****************************************************************************
		 * Properties
		 */
		/// <summary>
		/// Serial number of the device.
		/// </summary>
		public string DeviceSerialNumber { get; }

		/*****************************************************************************
		 * Event Handlers
		 */
		/// <summary>
		/// Invoked when the Close button has been tapped.
		/// </summary>
		/// <param name="sender">Object invoking this event handler.</param>
		/// <param name="e">Event data.</param>
		private void Close_Tapped(object sender,EventArgs e)
		   => Navigation.PopModalAsync().ConfigureAwait(false);

		/// <summary>
		/// Invoked when the Configure button has been tapped.
		/// </summary>
		/// <param name="sender">Object invoking this event handler.</param>
		/// <param name="e">Event data.</param>
		private void Configure_Tapped(object sender,EventArgs e)
		{
			NetworkComposition networkComposition;

			try
			{
				networkComposition = ParseNetworkComposition(_editor.Text);
			}
			catch(FormatException)
			{
				return;
			}
			catch(OverflowException)
			{
				return;
			}
			catch(ArgumentException)
			{
				return;
			}

			// With no usable layout the page stays open unchanged and shows no message.
			if(networkComposition == null)
				return;

			// This page is removed after the push completes, so going back from the setup screen
			// skips it.
			Navigation.PushAsync(_setUpNetworkPageFactory(DeviceSerialNumber,networkComposition))
				.ContinueWith(t => Device.BeginInvokeOnMainThread(() => Navigation.RemovePage(this)))
				.ConfigureAwait(false);
		}

		/*****************************************************************************
		 * Utility Methods
		 */
		/// <summary>
		/// Creates a NetworkComposition instance from string text.
		/// </summary>
		/// <param name="value">String data to parse.  Form must be in the following form: "{model} {serialNumber} {location} {number} {component} {instance}\r\n..."</param>
		/// <returns>NetworkComposition instance.</returns>
		internal static NetworkComposition ParseNetworkComposition(string value)
		{
			var networkComposition = new NetworkComposition();

			using(var reader = new StringReader(value))
			{
				string line;

				while((line = reader.ReadLine()) != null)
				{
					// Split() with no arguments breaks on every whitespace character, so each
					// extra space or tab adds an empty field that still counts toward the
					// positions read below.
					var parameters = line.Split();

					// Blank lines and lines with only a model are skipped.
					if(parameters.Length >= 2)
					{
						var model = parameters[0];
						var serialNumber = parameters[1];
						NetworkElement networkElement;

						if(UnitInfo.Models.IsDevice(model))
						{
							// A later device line replaces an earlier one, while sensor lines all
							// accumulate, duplicates included.
							networkElement = networkComposition.Device = new NetworkElement.Device
							                                             {
								                                             Model = model,SerialNumber = serialNumber
							                                             };
						}
						else
						{
							var sensor = new NetworkElement.Sensor
							             {
								             Model = model,SerialNumber = serialNumber
							             };
							networkComposition.Sensors.Add(sensor);
							networkElement = sensor;
						}

						// Fields three to six are hexadecimal bytes from 00 to FF, so "18" becomes
						// 24. A non-hex field, or one above FF, makes Convert.ToByte throw, and
						// Configure_Tapped then leaves the page as it is.
						if(parameters.Length >= 3)
							networkElement.DeviceIdentifier.LocationPrefix = Convert.ToByte(parameters[2],16);

						if(parameters.Length >= 4)
							networkElement.DeviceIdentifier.LocationNumber = Convert.ToByte(parameters[3],16);

						if(parameters.Length >= 5)
							networkElement.DeviceIdentifier.Component = Convert.ToByte(parameters[4],16);

						if(parameters.Length >= 6)
							networkElement.DeviceIdentifier.Instance = Convert.ToByte(parameters[5],16);
					}
				}
			}

			// Null unless the text named a device and at least one sensor.
			var result = networkComposition.Device != null && networkComposition.Sensors.Any() ? networkComposition : null;
			return result;
		}
	}
}
