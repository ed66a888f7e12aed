/*
 * Pairs a captured image with its text result; both are set once in the constructor.
 */
namespace Pelvario.DeviceInstaller.Core.OCR
{
    public class ImageCaptureResult
    {
        public ImageInfo Image { get; }

        public TextResult TextResult { get; }

        public ImageCaptureResult(ImageInfo image, TextResult textResult)
        {
            Image = image;
            TextResult = textResult;
        }
    }
}
