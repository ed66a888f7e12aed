/*
 * Feeds jobs into one BlockingCollection, which the constructor hands to an NfcJobConsumer it
 * starts at once, so jobs can be enqueued as soon as the queue exists; Dispose stops that
 * consumer.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;

namespace Pelvario.DeviceInstaller.Services.NFC
{
    /// <summary>
    /// Runs enqueued jobs one after another on the NfcJobConsumer it starts.
    /// </summary>
    internal class NfcJobQueue : INfcJobQueue
    {
        /// <summary>
        /// A default BlockingCollection is unbounded and first-in first-out, so Add never waits and
        /// jobs keep their enqueue order.
        /// </summary>
        private readonly BlockingCollection<INfcJob> _jobs = new BlockingCollection<INfcJob>();
        private readonly NfcJobConsumer _consumer;

        public NfcJobQueue()
        {
            _consumer = new NfcJobConsumer(_jobs);
            _consumer.Start();
        }

        public void Enqueue(INfcJob job)
        {
            _jobs.Add(job);
        }

        public void Enqueue(params INfcJob[] jobs)
        {
            Enqueue((IList<INfcJob>)jobs);
        }

        public void Enqueue(IList<INfcJob> jobs)
        {
            // Jobs are added one at a time, so jobs from another thread may land between them.
            foreach (var job in jobs)
            {
                _jobs.Add(job);
            }
        }

        public void Dispose()
        {
            _consumer.Stop();
        }
    }
}
