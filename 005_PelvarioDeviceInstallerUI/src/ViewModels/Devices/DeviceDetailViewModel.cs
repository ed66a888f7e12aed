using System;
using System.Collections.Generic;
using System.Linq;
using Pelvario.DeviceInstaller.Core.Entities;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data;
using Pelvario.DeviceInstaller.Services.Data.Repositories;
using Pelvario.DeviceInstaller.Services.Data.Resources;
using Pelvario.DeviceInstaller.UI.Commands;
using Serilog;

namespace Pelvario.DeviceInstaller.UI.ViewModels.Devices
{
    /// <summary>
    /// One device of the selected account with its sensors and their latest readings.
    /// </summary>
    public class DeviceDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Autofac delegate factory; the parameter names match the constructor's.
        /// </summary>
        public delegate DeviceDetailViewModel Factory(string serialNumber, string model, DateTime lastReportedIn, string location, string side);

        private readonly string _serialNumber;
        private readonly int _accountId;
        private readonly string _workspace;
        private readonly IDevicesRepository _devicesRepo;
        private readonly ResourceWrapper<Device> _device;
        private readonly ResourceWrapper<IEnumerable<Sensor>> _sensors;
        private List<Sensor> _localSensors;

        public event EventHandler<ResourceErrorEventArgs> Error;

        public Device Device => _device.Data;

        public IEnumerable<Sensor> Sensors => _localSensors ?? _sensors.Data;

        public bool IsBusy => _device.ResourceState == ResourceState.Loading || _sensors.ResourceState == ResourceState.Loading;

        /// <summary>
        /// A unit that has called in to the server has been activated.
        /// </summary>
        public bool IsActivated => Device?.LastReportedIn != null;

        public ICommand Refresh { get; }

        public DeviceDetailViewModel(
            string serialNumber,
            string model,
            DateTime lastReportedIn,
            string location,
            string side,
            IDevicesRepository devicesRepo,
            IPreferences preferences,
            ICommandFactory commandFactory)
        {
            _serialNumber = serialNumber;
            _devicesRepo = devicesRepo;
            _accountId = preferences.SelectedAccountId;
            _workspace = preferences.Workspace;

            _device = new ResourceWrapper<Device>(
                dataChanged: () =>
                {
                    OnPropertyChanged(nameof(Device));
                    OnPropertyChanged(nameof(IsActivated));
                },
                stateChanged: () => OnPropertyChanged(nameof(IsBusy)),
                error: OnError);
            _sensors = new ResourceWrapper<IEnumerable<Sensor>>(
                dataChanged: () =>
                {
                    _localSensors = null;
                    OnPropertyChanged(nameof(Sensors));
                },
                stateChanged: () => OnPropertyChanged(nameof(IsBusy)),
                error: OnError);

            Refresh = commandFactory.Create(OnRefresh);

            // Readings or a label of another device's sensors are not this device's to list.
            _devicesRepo.SensorReadingsUpdated += (s, readings) =>
            {
                if (Sensors?.Any(x => readings.ContainsKey(x.SerialNumber)) != false)
                    LoadSensors();
            };
            _devicesRepo.SensorLabelUpdated += (s, sensor) =>
            {
                if (Sensors?.Any(x => x.SerialNumber == sensor.SerialNumber) == true)
                    AddUpdateSensor(sensor);
            };

            OnRefresh();
        }

        private void OnRefresh()
        {
            try
            {
                // Fetched, not only read from the list's copy: a search carries no report time,
                // and the activation state rests on it.
                _device.SetResource(_devicesRepo.GetDevice(_accountId, _workspace, _serialNumber, true));
                LoadSensors();
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to refresh device {SerialNumber}", _serialNumber);
            }
        }

        private void LoadSensors()
        {
            _sensors.SetResource(_devicesRepo.GetSensors(_accountId, _workspace, _serialNumber));
        }

        /// <summary>
        /// Puts the sensor in the list in place of the one with its serial number, or adds it.
        /// </summary>
        public void AddUpdateSensor(Sensor sensor)
        {
            var sensors = (Sensors ?? Enumerable.Empty<Sensor>()).Where(x => x.SerialNumber != sensor.SerialNumber).ToList();
            sensors.Add(sensor);
            _localSensors = sensors;
            OnPropertyChanged(nameof(Sensors));
        }

        private void OnError(ResourceErrorEventArgs e)
        {
            Error?.Invoke(this, e);
        }
    }
}
