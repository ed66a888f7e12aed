/*
 * Base class for platform NFC adapters that tracks the last discovered tag, connects to it on
 * demand and forwards jobs to one queue. Subclasses report tags through OnDeviceDiscovered and
 * supply Connect and IsAvailable. FindAndConnect either reconnects to the cached tag or waits for
 * the next discovery, sharing the cached device and the pending search's completion source with
 * OnDeviceDiscovered.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;

namespace Pelvario.DeviceInstaller.Services.NFC
{
    public abstract class NfcAdapter : INfcAdapter
    {
        /// <summary>
        /// Set by discovery and cleared by Reset; read and written under _discoveredDeviceLock.
        /// </summary>
        protected INfcDevice _discoveredDevice;
        private readonly object _discoveredDeviceLock = new object();

        /// <summary>
        /// Completion source of the current search: OnDeviceDiscovered completes it, and a new
        /// search cancels the previous one.
        /// </summary>
        private TaskCompletionSource<INfcDevice> _findDeviceTcs;
        private readonly NfcJobQueue _jobQueue;

        protected NfcAdapter()
        {
            _jobQueue = new NfcJobQueue();
        }

        public async Task<INfcDevice> FindAndConnect(CancellationToken cancellationToken)
        {
            // The whole search is bounded by 15 seconds or the caller's token, whichever comes
            // first.
            var hardTimeoutCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, new CancellationTokenSource(15000).Token);

            // Cancelling the earlier search's completion source makes its waiting caller end with
            // a cancellation.
            _findDeviceTcs?.TrySetCanceled();
            var findDeviceTcs = _findDeviceTcs = new TaskCompletionSource<INfcDevice>();
            // On timeout the await below throws rather than returning null; a later search keeps its own wait.
            hardTimeoutCts.Token.Register(() => { findDeviceTcs.TrySetCanceled(); });

            INfcDevice discoveredDevice;
            lock (_discoveredDeviceLock)
            {
                discoveredDevice = _discoveredDevice;
            }

            if (discoveredDevice != null)
            {
                // A cached tag gets only 500 ms to reconnect, so a tag that has left the field
                // falls through quickly to waiting for a new discovery.
                var t = CancellationTokenSource.CreateLinkedTokenSource(hardTimeoutCts.Token, new CancellationTokenSource(500).Token);
                var connectedDevice = await ConnectToDevice(discoveredDevice, t.Token);
                if (connectedDevice != null)
                {
                    return connectedDevice;
                }
                else
                {
                    // The stale tag is forgotten so the next discovery replaces it.
                    Reset();
                }
            }

            discoveredDevice = await _findDeviceTcs.Task;
            // No token is passed here, so this connect is limited only by the 4 second limit
            // inside ConnectToDevice, not by the 15 second search limit.
            return await ConnectToDevice(discoveredDevice);
        }

        protected void OnDeviceDiscovered(INfcDevice device)
        {
            Log.Debug("NFC device discovered");
            lock (_discoveredDeviceLock)
            {
                _discoveredDevice = device;
            }

            _findDeviceTcs?.TrySetResult(device);
        }

        protected abstract Task<INfcDevice> Connect(INfcDevice device);

        private async Task<INfcDevice> ConnectToDevice(INfcDevice device, CancellationToken cancellationToken = default)
        {
            try
            {
                // Connect takes no token, so the attempt is raced against a 4 second limit linked
                // to the caller's token, and tcs completes from whichever happens first.
                var connectCts =
                    CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, new CancellationTokenSource(4000).Token);
                var tcs = new TaskCompletionSource<INfcDevice>();

                connectCts.Token.Register(() =>
                {
                    tcs.TrySetCanceled();
                });

                // This continuation runs only when Connect completes successfully. If Connect
                // faults, tcs stays pending until the timeout cancels it, so a failed connect
                // shows as a cancellation after up to 4 seconds.
                Connect(device).ContinueWith((t) =>
                {
                    Log.Debug("NFC device connected");
                    tcs.TrySetResult(t.Result);
                }, TaskContinuationOptions.OnlyOnRanToCompletion).ConfigureAwait(false);

                var connectedDevice = await tcs.Task;

                return connectedDevice;
            }
            catch (OperationCanceledException e)
            {
                Log.Error(e, "NFC connection canceled");
            }
            catch (Exception e)
            {
                Log.Error(e, "NFC connection failed");
            }

            // Every failure returns null, which FindAndConnect treats as a failed reconnect.
            return null;
        }

        /// <summary>
        /// Only the cached tag is cleared; a pending search stays open.
        /// </summary>
        public void Reset()
        {
            lock (_discoveredDeviceLock)
            {
                _discoveredDevice = null;
            }
        }

        public abstract bool IsAvailable();

        public void Enqueue(INfcJob job)
        {
            _jobQueue.Enqueue(job);
        }

        public void Enqueue(params INfcJob[] jobs)
        {
            _jobQueue.Enqueue(jobs);
        }

        public void Enqueue(IList<INfcJob> jobs)
        {
            _jobQueue.Enqueue(jobs);
        }
    }
}
