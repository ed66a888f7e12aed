using System.Threading;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract
{
    /// <summary>
    /// Represents a unit of NFC work that is executed by an NFC job queue.
    /// </summary>
    public interface INfcJob
    {
        /// <summary>
        /// Executes the job.
        /// </summary>
        /// <param name="cancellationToken">Token that allows execution of the job to be cancelled.</param>
        /// <returns>Boolean result value indicating whether (true) or not (false) the job was completed
        /// successfully.</returns>
        bool Execute(CancellationToken cancellationToken);
    }
}
