namespace Pelvario.DeviceInstaller.Core.Models
{
    /// <summary>
    /// Threshold of a threshold reading (temperature, weight).
    /// </summary>
    public class ThresholdValue
    {
    }
}
