/*
 * Buffers timestamped diagnostic messages for one device and uploads them as a single diagnostic
 * record. StartSession binds the serial number and empties the buffer. Log appends to the buffer
 * and also writes to Serilog. EndSession posts the buffer, tagged with the installer and
 * activation codes given at construction, so calls are expected in that order.
 */
using System;
using System.Collections.Generic;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data.Remote;
using Newtonsoft.Json;
using Serilog;
using Xamarin.Essentials;

namespace Pelvario.DeviceInstaller.UI.Services
{
    public class DiagnosticsLogger : IDiagnosticsLogger
    {
        private string _serialNumber;
        private readonly IDevicesApiClient _devicesApiClient;
        private List<string> _messageLogs;
        private readonly string _activationCode;
        private readonly string _installerCode;

        public DiagnosticsLogger(IDevicesApiClient devicesApiClient, string installerCode, string activationCode)
        {
            _devicesApiClient = devicesApiClient;
            _activationCode = activationCode;
            _messageLogs = new List<string>();
            _installerCode = installerCode;
        }

        public void StartSession(string serialNumber)
        {
            _serialNumber = serialNumber;
            _messageLogs.Clear();
        }

        public void Log(string message)
        {
            // The UTC timestamp uses the current culture's default format, so the text differs
            // with the device locale.
            var timestampedMessage = $"{DateTime.UtcNow.ToString()}: {message} ";

            Serilog.Log.Information($"{DateTime.UtcNow.ToString()}: {message} ");

            _messageLogs.Add(timestampedMessage);
        }

        public void EndSession(int accountId, string workspace, bool diagnosticsPassed)
        {
            // An empty buffer sends nothing, so a session with no Log calls produces no record.
            if (_messageLogs.Count > 0)
            {
                var request = new DeviceDiagnosticRequest();
                var serializedMessages = JsonConvert.SerializeObject(_messageLogs);
                request.LatestDiagnostic = new Diagnostic()
                {
                    ActivationCode = _activationCode,
                    Date = DateTime.UtcNow,
                    InstallerCode = _installerCode,
                    Passed = diagnosticsPassed,
                    Message = serializedMessages
                };

                // The buffer is cleared only if the post call returns without throwing. After an
                // exception the messages remain and go out with the next EndSession, unless
                // StartSession clears them first.
                try
                {
                    _devicesApiClient.PostDiagnosticsAsync(accountId, workspace, _serialNumber, request);
                    _messageLogs.Clear();
                }
                catch (Exception e)
                {
                    Serilog.Log.Error(e, "Unable to send diagnostics logs");
                }
            }
        }
    }
}
