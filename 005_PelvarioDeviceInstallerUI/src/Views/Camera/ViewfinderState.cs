namespace Pelvario.DeviceInstaller.UI.Views.Camera
{
    /// <summary>
    /// What a viewfinder is doing: showing the live preview, capturing a photo, or showing the
    /// captured photo.
    /// </summary>
    public enum ViewfinderState
    {
        Previewing,
        Processing,
        Captured
    }
}
