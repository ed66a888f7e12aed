using System.Threading.Tasks;

namespace Pelvario.DeviceInstaller.Services.Other
{
    /// <summary>
    /// Wraps the Split.io SDK. GetTreatment is synchronous and returns the treatment as a string.
    /// </summary>
    public interface ISplitService
    {
        /// <summary>
        /// Initialize the splits SDK
        /// </summary>
        public Task Initialize();

        /// <summary>
        /// Get the value of the named split
        /// </summary>
        /// <param name="splitName">Name of the split</param>
        public string GetTreatment(string splitName);
    }
}
