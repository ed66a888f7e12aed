namespace Pelvario.DeviceInstaller.UI.Constants
{
    /// <summary>
    /// The installer's answer to the BogieIQ/WagonIQ install confirmation.
    /// </summary>
    public static class AddingBIQConfirmation
    {
        public const string None = "none";
        public const string Yes = "yes";
        public const string No = "no";
    }
}
