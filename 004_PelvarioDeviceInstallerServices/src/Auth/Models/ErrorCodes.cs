namespace Pelvario.DeviceInstaller.Services.Auth.Models
{
    /// <summary>
    /// Identity-service error code constants for comparison with parsed codes.
    /// </summary>
    public static class ErrorCodes
    {
        /// <summary>
        /// Access token expired
        /// </summary>
        public const string Expired = "AADB2C";
    }
}
