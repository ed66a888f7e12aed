/*
 * Declares an NFC adapter that connects to a device, queues INfcJob work, and can be reset or
 * checked for availability.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;

namespace Pelvario.DeviceInstaller.Services.NFC
{
    public interface INfcAdapter
    {
        /// <summary>
        /// Result may be null, so callers must handle the case where no device is found.
        /// </summary>
        Task<INfcDevice?> FindAndConnect(CancellationToken cancellationToken = default);
        void Enqueue(INfcJob job);
        void Enqueue(params INfcJob[] jobs);
        void Enqueue(IList<INfcJob> jobs);
        void Reset();
        bool IsAvailable();
    }
}
