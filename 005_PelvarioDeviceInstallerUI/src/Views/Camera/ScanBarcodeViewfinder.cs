using System.Collections.Generic;
using Pelvario.DeviceInstaller.UI.ViewModels.Devices;

namespace Pelvario.DeviceInstaller.UI.Views.Camera
{
    public class ScanBarcodeViewfinder : BaseViewfinder
    {
        /// <summary>
        /// Returns whether the input passed validation and gives the resulting text through the out
        /// parameter.
        /// </summary>
        public delegate bool OnValidateBarcode(string input, SerialNumberValidation validation, out string result);

        /// <summary>
        /// Validator for scanned barcode text
        /// </summary>
        public OnValidateBarcode ValidateBarcode { get; set; }

        /// <summary>
        /// Handles the result from a successful barcode detection.
        /// </summary>
        public void OnBarcodesDetected(IEnumerable<string> barcodes)
        {
            // Unlike the asset ID viewfinder, detections are forwarded whatever the State is.
            if (this.ProcessPreview?.CanExecute(barcodes) == true)
            {
                this.ProcessPreview.Execute(barcodes);
            }
        }
    }
}
