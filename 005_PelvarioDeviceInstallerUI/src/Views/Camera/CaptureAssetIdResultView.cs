using Pelvario.DeviceInstaller.Core.OCR;
using Pelvario.DeviceInstaller.Services.OCR;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Views.Camera
{
    /// <summary>
    /// Shows a captured photo with the asset ID recognised in it.
    /// </summary>
    public class CaptureAssetIdResultView : ContentView
    {
        private readonly Image _image = new Image { Aspect = Aspect.AspectFill };
        private readonly Label _assetId = new Label { TextColor = Color.White, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Start, Margin = new Thickness(16) };

        public CaptureAssetIdResultView()
        {
            Content = new Grid { Children = { _image, _assetId } };
        }

        /// <summary>
        /// Shows the photo at the image's path and the result's asset ID (none when no ID was read).
        /// </summary>
        public void SetResult(ImageInfo image, AssetIdParseResult result)
        {
            _image.Source = image?.Path;
            _assetId.Text = result?.AssetId;
        }
    }
}
