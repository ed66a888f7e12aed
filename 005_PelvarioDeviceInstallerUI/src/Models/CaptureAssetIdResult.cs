using Pelvario.DeviceInstaller.Core.OCR;
using Pelvario.DeviceInstaller.Services.OCR;

namespace Pelvario.DeviceInstaller.UI.Models
{
    /// <summary>
    /// A captured photo with its recognised text and the best asset ID read from it.
    /// </summary>
    public class CaptureAssetIdResult
    {
        public CaptureAssetIdResult(ImageCaptureResult imageCaptureResult, AssetIdParseResult assetIdResult)
        {
            Image = imageCaptureResult.Image;
            TextResult = imageCaptureResult.TextResult;
            AssetIdResult = assetIdResult;
        }

        public ImageInfo Image { get; }

        public TextResult TextResult { get; }

        public AssetIdParseResult AssetIdResult { get; }
    }
}
