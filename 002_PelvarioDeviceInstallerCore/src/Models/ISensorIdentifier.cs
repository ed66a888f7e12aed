namespace Pelvario.DeviceInstaller.Core.Models
{
    /// <summary>
    /// What identifies a sensor (or a unit): its serial number, model and mesh address.
    /// </summary>
    public interface ISensorIdentifier
    {
        string SerialNumber { get; }
        string Model { get; }
        DeviceIdentifier DeviceIdentifier { get; }
    }
}
