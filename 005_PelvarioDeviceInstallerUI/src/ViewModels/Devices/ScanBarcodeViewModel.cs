/*
 * Turns scanned barcode text into serial numbers for one validation mode and reports the outcome
 * through events. The ProcessBarcode command passes each batch to OnProcessBarcode, which logs
 * every barcode and runs TryParseSerialNumber with the mode fixed at construction. Each barcode
 * that matches raises ValidBarcodeDetected with its trimmed serial number. If nothing in the batch
 * matched, InvalidBarcodesDetected is raised once.
 */
using Pelvario.DeviceInstaller.Core.NFC.Models;
using Pelvario.DeviceInstaller.UI.Commands;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Pelvario.DeviceInstaller.UI.ViewModels.Devices
{
	public class ScanBarcodeViewModel : BaseViewModel
	{
		public delegate ScanBarcodeViewModel Factory(SerialNumberValidation validation);

		private readonly SerialNumberValidation _validation;

		public event EventHandler<string> ValidBarcodeDetected;
		public event EventHandler InvalidBarcodesDetected;

		public ICommand ProcessBarcode { get; }

		public ScanBarcodeViewModel(ICommandFactory commandFactory, SerialNumberValidation validation)
		{
			_validation = validation;
			ProcessBarcode = commandFactory.Create<IEnumerable<string>>(OnProcessBarcode);
		}

		private Task OnProcessBarcode(IEnumerable<string> barcodes, CancellationToken cancellationToken)
		{
			// An empty batch returns early, so it raises neither event and does not count as an
			// invalid scan.
			if (!barcodes.Any())
			{
				return Task.CompletedTask;
			}

			var foundValidBarcode = false;
			foreach (var barcode in barcodes)
			{
				Log.Information("Detected barcode: {Barcode}", barcode);
				if (TryParseSerialNumber(barcode, _validation, out var serialNumber))
				{
					ValidBarcodeDetected?.Invoke(this, serialNumber);
					foundValidBarcode = true;
				}
			}
			if (!foundValidBarcode)
			{
				InvalidBarcodesDetected?.Invoke(this, EventArgs.Empty);
			}

			return Task.CompletedTask;
		}

		internal static bool TryParseSerialNumber(string barcode, SerialNumberValidation validation, out string serialNumber)
		{
			serialNumber = null;
			if (barcode == null) return false;
			Match match;
			// Default mode tries the device pattern and then the BiqWiq pattern. Any other mode
			// not named below tries the device pattern and then the sensor pattern.
			if (validation == SerialNumberValidation.Default)
			{
				match = UnitInfo.DeviceSerialNumberRegex.Match(barcode);
				if (!match.Success)
				{
					match = UnitInfo.BiqWiqSerialNumberRegex.Match(barcode);
				}
			}
			else if (validation == SerialNumberValidation.Sensor)
			{
				match = UnitInfo.SensorSerialNumberRegex.Match(barcode);
			}
			else if (validation == SerialNumberValidation.Battery)
			{
				match = UnitInfo.BatterySerialNumberRegex.Match(barcode);
			}
			else
			{
				match = UnitInfo.DeviceSerialNumberRegex.Match(barcode);
				if (!match.Success)
				{
					match = UnitInfo.SensorSerialNumberRegex.Match(barcode);
				}
			}
			if (match.Success)
			{
				// Only the matched part is kept, so any other text in the barcode is dropped. When
				// no pattern matches, serialNumber stays null.
				serialNumber = match.Value.Trim();
			}
			return match.Success;
		}
	}
}
