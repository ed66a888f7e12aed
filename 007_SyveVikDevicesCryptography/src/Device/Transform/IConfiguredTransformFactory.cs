using System.Threading.Tasks;

namespace SyveVik.Devices.Cryptography.Device.Transform
{
    /// <summary>
    /// Creates a <see cref="IConfiguredTransform"/> on-demand based on a device id
    /// </summary>
    public interface IConfiguredTransformFactory
    {
        /// <summary>
        /// Creates a new <see cref="IConfiguredTransform"/> given a particular key & device id
        /// </summary>
        Task<IConfiguredTransform> CreateTransformAsync(string deviceId);
    }
}
