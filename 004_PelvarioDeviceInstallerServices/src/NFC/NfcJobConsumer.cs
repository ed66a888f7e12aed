/*
 * Runs one background loop that takes NFC jobs from a shared blocking collection and executes them
 * in order, logging failures. Start cancels any running loop and launches a new one with a fresh
 * token. Stop cancels it, and the loop ends when Take or a job observes the cancellation.
 */
namespace Pelvario.DeviceInstaller.Services.NFC;

using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;
using Serilog;

public class NfcJobConsumer
{
    private readonly BlockingCollection<INfcJob> _jobs;
    /// <summary>
    /// Token source of the current loop; it is replaced on each Start and guarded by _lock.
    /// </summary>
    private CancellationTokenSource _cts;
    
    private readonly object _lock = new();

    public NfcJobConsumer(BlockingCollection<INfcJob> jobs)
    {
        _jobs = jobs;
    }

    public void Start()
    {
        lock (_lock)
        {
            _cts?.Cancel(); // Cancel any existing consumer task
            _cts = new CancellationTokenSource();
            var token = _cts.Token;
            Task.Factory.StartNew(() => ConsumeJobs(token));
        }
    }

    public void Stop()
    {
        lock (_lock)
        {
            _cts?.Cancel();
        }
    }

    private void ConsumeJobs(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            // Take blocks until a job arrives and throws OperationCanceledException once the token
            // is cancelled, which ends the loop.
            var job = _jobs.Take(cancellationToken);

            try
            {
                // A false return only logs a warning. Exceptions are logged and the loop
                // continues, unless cancellation was requested, in which case the exception leaves
                // the loop and ends it.
                if (!job.Execute(cancellationToken))
                {
                    Log.Warning("Failed to execute job {JobName}", job.GetType().Name);
                }
            }
            catch (Exception ex) when (!cancellationToken.IsCancellationRequested)
            {
                Log.Error(ex, "Job {JobName} threw an exception", job.GetType().Name);
            }
        }
    }
}
