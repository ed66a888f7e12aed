/*
 * Records an image's file path and its width and height.
 */
namespace Pelvario.DeviceInstaller.Core.OCR
{
    public class ImageInfo
    {
        public string Path { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
