using System;
using Pelvario.DeviceInstaller.Core.NFC.Models;

namespace Pelvario.DeviceInstaller.UI.Models.Workflows
{
    /// <summary>
    /// The steps of adding a sensor to a unit's network, in order.
    /// </summary>
    public enum AddSensorWorkflowState
    {
        ActivatingDevice,
        SelectingSensor,
        SelectedSensor,
        PreparingDevice,
        PreparedDevice,
        ConfiguringSensor,
        ConfiguredSensor,
        ConfiguringDevice,
        ResetingSensor,
        ResetSensor
    }

    /// <summary>
    /// Reading the sensor data of a unit; the default is the start.
    /// </summary>
    public enum ReadSensorDataWorkflowState
    {
        Start,
        QueryingDevice,
        QueriedDevice
    }

    /// <summary>
    /// The steps of removing a sensor, in order; pages compare them with &lt;, so the start sorts
    /// first.
    /// </summary>
    public enum RemoveSensorWorkflowState
    {
        Start,
        FindingSensor,
        FoundSensor,
        ConfiguringDevice,
        ConfiguredDevice,
        DeactivatingSensor
    }

    public enum ResetDeviceWorkflowState
    {
        PlaceOnDevice,
        MagnetIsPresent,
        DeviceHasReset
    }

    /// <summary>
    /// The steps of a diagnostics run; the tests run in the order declared.
    /// </summary>
    public enum RunDiagnosticsDeviceWorkflowStep
    {
        ConfirmDeviceIsOutside,
        StartDiagnosticCheck,
        CheckFirmwareVersion,
        TestModem,
        TestGNSS,
        GetFileNames,
        DiagnosticsCheckComplete,
        DiagnosticsCheckCompleteWithError,
        PotentialIssueFound,
        ReplaceDevice,
        NavigateBackToAdvancedOptions
    }

    /// <summary>
    /// The seven steps of a battery replacement, then the hand-over to diagnostics.
    /// </summary>
    public enum BatteryReplacementWorkflowState
    {
        ReviewManual,
        VerifyDeviceSerialNumber,
        ScanBatterySerialNumber,
        UninstallBattery,
        ScanNewSerialNumber,
        ScanDeviceSerialNumber,
        VerifyDeviceSerialNumberLabel,
        BatteryReplacementComplete,
        GoToDiagnostics
    }

    /// <summary>
    /// A step of setting up a network. The sensor steps carry their sensor, so states compare by
    /// value: two states are equal when they have the same name and the same sensor.
    /// </summary>
    public sealed class SetUpNetworkWorkflowState : IEquatable<SetUpNetworkWorkflowState>
    {
        public static readonly SetUpNetworkWorkflowState Start = new SetUpNetworkWorkflowState(nameof(Start));
        public static readonly SetUpNetworkWorkflowState ConfiguringDevice = new SetUpNetworkWorkflowState(nameof(ConfiguringDevice));
        public static readonly SetUpNetworkWorkflowState ConfiguredDevice = new SetUpNetworkWorkflowState(nameof(ConfiguredDevice));
        public static readonly SetUpNetworkWorkflowState Validating = new SetUpNetworkWorkflowState(nameof(Validating));
        public static readonly SetUpNetworkWorkflowState Validated = new SetUpNetworkWorkflowState(nameof(Validated));

        private SetUpNetworkWorkflowState(string name, NetworkElement.Sensor sensor = null)
        {
            Name = name;
            Sensor = sensor;
        }

        public string Name { get; }

        public NetworkElement.Sensor Sensor { get; }

        public static SetUpNetworkWorkflowState ConfiguringSensor(NetworkElement.Sensor sensor) => new SetUpNetworkWorkflowState(nameof(ConfiguringSensor), sensor);

        public static SetUpNetworkWorkflowState ConfiguredSensor(NetworkElement.Sensor sensor) => new SetUpNetworkWorkflowState(nameof(ConfiguredSensor), sensor);

        public bool Equals(SetUpNetworkWorkflowState other) => other is object && Name == other.Name && Equals(Sensor, other.Sensor);

        public override bool Equals(object obj) => Equals(obj as SetUpNetworkWorkflowState);

        public override int GetHashCode() => HashCode.Combine(Name, Sensor);

        public static bool operator ==(SetUpNetworkWorkflowState left, SetUpNetworkWorkflowState right) => left is null ? right is null : left.Equals(right);

        public static bool operator !=(SetUpNetworkWorkflowState left, SetUpNetworkWorkflowState right) => !(left == right);

        public override string ToString() => Sensor == null ? Name : $"{Name} {Sensor.SerialNumber}";
    }
}
