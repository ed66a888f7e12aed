using Pelvario.DeviceInstaller.Core.OCR;

namespace Pelvario.DeviceInstaller.UI.Views.Camera
{
    public class CaptureAssetIdViewfinder : BaseViewfinder
    {
        /// <summary>
        /// Handles the result from a successful text recognition.
        /// </summary>
        public void OnTextRecognized(TextResult result)
        {
            // Once a capture is Processing or Captured, frames arriving late are ignored.
            if (this.State != ViewfinderState.Previewing)
            {
                return;
            }

            if (this.ProcessPreview?.CanExecute(result) == true)
            {
                this.ProcessPreview.Execute(result);
            }
        }

        /// <summary>
        /// Handles the result of a successful image capture
        /// </summary>
        public void OnImageCaptured(ImageInfo imageInfo, TextResult textResult)
        {
            // Stays Captured until Reset or OnError, so OnTextRecognized ignores previews in the
            // meantime.
            this.State = ViewfinderState.Captured;

            var result = new ImageCaptureResult(imageInfo, textResult);

            if (this.ProcessCapturedImage?.CanExecute(result) == true)
            {
                this.ProcessCapturedImage.Execute(result);
            }
        }
    }
}
