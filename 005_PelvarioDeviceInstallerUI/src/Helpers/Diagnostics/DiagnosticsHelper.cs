using System;
using System.Collections.Generic;
using Pelvario.DeviceInstaller.UI.Models.Workflows;

namespace Pelvario.DeviceInstaller.UI.Helpers.Diagnostics
{
    /// <summary>
    /// The rules of a diagnostics run: how often it may run, the order of its steps, and when a
    /// call-in is not needed.
    /// </summary>
    public interface IDiagnosticsHelper
    {
        bool CanRunDiagnostics(Dictionary<string, DateTime> runTimes, string serial);

        RunDiagnosticsDeviceWorkflowStep GetNextStep(RunDiagnosticsDeviceWorkflowStep step);

        bool HasDeviceCalledInRecently(DateTime lastReportedIn);
    }

    public class DiagnosticsHelper : IDiagnosticsHelper
    {
        public const int MaxNumberOfDaysSinceDeviceCalledIn = 1;
        public const int NumberOfMinutesBetweenDiagnosticsRuns = 5;

        /// <summary>
        /// A serial may run again once the wait has passed since its last recorded run (UTC).
        /// </summary>
        public bool CanRunDiagnostics(Dictionary<string, DateTime> runTimes, string serial)
        {
            return !runTimes.TryGetValue(serial, out var lastRun)
                || DateTime.UtcNow - lastRun >= TimeSpan.FromMinutes(NumberOfMinutesBetweenDiagnosticsRuns);
        }

        /// <summary>
        /// The tests run in order: firmware version, modem, GNSS, file list, then complete. Any
        /// other step has no successor and stays.
        /// </summary>
        public RunDiagnosticsDeviceWorkflowStep GetNextStep(RunDiagnosticsDeviceWorkflowStep step)
        {
            switch (step)
            {
                case RunDiagnosticsDeviceWorkflowStep.StartDiagnosticCheck: return RunDiagnosticsDeviceWorkflowStep.CheckFirmwareVersion;
                case RunDiagnosticsDeviceWorkflowStep.CheckFirmwareVersion: return RunDiagnosticsDeviceWorkflowStep.TestModem;
                case RunDiagnosticsDeviceWorkflowStep.TestModem: return RunDiagnosticsDeviceWorkflowStep.TestGNSS;
                case RunDiagnosticsDeviceWorkflowStep.TestGNSS: return RunDiagnosticsDeviceWorkflowStep.GetFileNames;
                case RunDiagnosticsDeviceWorkflowStep.GetFileNames: return RunDiagnosticsDeviceWorkflowStep.DiagnosticsCheckComplete;
                default: return step;
            }
        }

        public bool HasDeviceCalledInRecently(DateTime lastReportedIn)
        {
            return DateTime.UtcNow - lastReportedIn.ToUniversalTime() < TimeSpan.FromDays(MaxNumberOfDaysSinceDeviceCalledIn);
        }
    }
}
