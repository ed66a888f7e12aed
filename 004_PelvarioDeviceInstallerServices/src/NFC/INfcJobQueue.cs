using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;
using System;
using System.Collections.Generic;

namespace Pelvario.DeviceInstaller.Services.NFC
{
    /// <summary>
    /// Represents a queue that runs NFC jobs in series.
    /// </summary>
    interface INfcJobQueue : IDisposable
    {
        /// <summary>
        /// Adds a job that is to be executed by the queue
        /// </summary>
        void Enqueue(INfcJob job);

        /// <summary>
        /// Adds multiple jobs to be executed by the queue
        /// </summary>
        void Enqueue(params INfcJob[] jobs);

        /// <summary>
        /// Adds multiple jobs to be executed by the queue
        /// </summary>
        void Enqueue(IList<INfcJob> jobs);
    }
}
