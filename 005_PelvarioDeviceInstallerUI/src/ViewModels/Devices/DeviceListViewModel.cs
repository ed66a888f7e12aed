using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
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
    /// The devices of one account: searched on the server a page at a time, cached locally.
    /// </summary>
    public class DeviceListViewModel : BaseViewModel
    {
        /// <summary>
        /// Autofac delegate factory; the parameter name matches the constructor's.
        /// </summary>
        public delegate DeviceListViewModel Factory(int accountId);

        private readonly int _accountId;
        private readonly string _workspace;
        private readonly IDevicesRepository _devicesRepo;
        private readonly ResourceWrapper<Account> _account;
        private readonly ResourceWrapper<IEnumerable<Device>> _devices;
        private readonly Dictionary<string, Device> _updatedDevices = new Dictionary<string, Device>();
        private string _searchQuery;
        private string _refreshedQuery;

        public event EventHandler<ResourceErrorEventArgs> Error;

        public Account Account => _account.Data;

        /// <summary>
        /// The devices loaded so far, with the ones refreshed since in place of their old copies.
        /// </summary>
        public IEnumerable<Device> Devices => _devices.Data?
            .Select(d => _updatedDevices.TryGetValue(d.SerialNumber, out var updated) ? updated : d)
            .ToList();

        public bool IsBusy => _devices.ResourceState == ResourceState.Loading;

        public string SearchQuery
        {
            get => _searchQuery;
            set => SetProperty(ref _searchQuery, value);
        }

        public ICommand Refresh { get; }
        public ICommand LoadNextPage { get; }
        public ICommand RefreshDevice { get; }

        public DeviceListViewModel(
            int accountId,
            IDevicesRepository devicesRepo,
            IAccountsRepository accountsRepo,
            IPreferences preferences,
            ICommandFactory commandFactory)
        {
            _accountId = accountId;
            _workspace = preferences.Workspace;
            _devicesRepo = devicesRepo;

            _account = new ResourceWrapper<Account>(accountsRepo.GetAccount(accountId),
                dataChanged: () => OnPropertyChanged(nameof(Account)),
                error: OnError);
            _devices = new ResourceWrapper<IEnumerable<Device>>(
                dataChanged: () => OnPropertyChanged(nameof(Devices)),
                stateChanged: () => OnPropertyChanged(nameof(IsBusy)),
                error: OnError);

            Refresh = commandFactory.Create(OnRefresh);
            LoadNextPage = commandFactory.Create(OnLoadNextPage);
            RefreshDevice = commandFactory.Create<Device>(OnRefreshDevice);

            OnRefresh();
        }

        private void OnRefresh()
        {
            // The list's RefreshView runs Refresh whenever IsBusy turns true, a next page's load
            // included: while the same search is loading, no new one replaces it.
            if (IsBusy && _refreshedQuery == SearchQuery)
                return;
            _refreshedQuery = SearchQuery;
            try
            {
                _updatedDevices.Clear();
                _devices.SetResource(_devicesRepo.GetDevices(_accountId, SearchQuery));
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to refresh device list");
            }
        }

        private void OnLoadNextPage()
        {
            (_devices.Resource as IPagedResource)?.LoadNextPage();
        }

        /// <summary>
        /// Fetches one device again from the server and shows the fresh copy in the list.
        /// </summary>
        private async Task OnRefreshDevice(Device device)
        {
            try
            {
                var refreshed = await _devicesRepo.GetDevice(_accountId, _workspace, device.SerialNumber, true).AsTask();
                if (refreshed != null)
                {
                    _updatedDevices[refreshed.SerialNumber] = refreshed;
                    OnPropertyChanged(nameof(Devices));
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to refresh device {SerialNumber}", device.SerialNumber);
            }
        }

        /// <summary>
        /// Shows the stored copy of every device that another page marked as changed.
        /// </summary>
        public Task GetDevicesThatNeedUpdates()
        {
            return Task.Run(() =>
            {
                var changed = _devicesRepo.LoadDevices(_accountId).Where(d => d.NeedsUIRefresh).ToList();
                foreach (var device in changed)
                {
                    device.NeedsUIRefresh = false;
                    _devicesRepo.UpdateDeviceLocally(device);
                    _updatedDevices[device.SerialNumber] = device;
                }

                if (changed.Count > 0)
                {
                    OnPropertyChanged(nameof(Devices));
                }
            });
        }

        private void OnError(ResourceErrorEventArgs e)
        {
            Error?.Invoke(this, e);
        }
    }
}
