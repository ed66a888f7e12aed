/*
 * Backs a sensor detail screen: it holds one sensor of a device, shows whether it has a label,
 * lists the newest reading of each reading type, and offers refresh, remove and set-label
 * commands. Refresh hands a repository request to a ResourceWrapper, and that wrapper's callbacks
 * copy the loaded sensor back into Sensor and raise change notifications. IsBusy follows the
 * wrapper's loading state. Setting a label goes through a popup and is saved through the
 * repository, while removal opens a separate modal page.
 */
using Pelvario.DeviceInstaller.Core.Entities;
using Pelvario.DeviceInstaller.Core.Models;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.Data;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data.Remote;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Models.Subclasses;
using Pelvario.DeviceInstaller.UI.Pages.Popups;
using Pelvario.DeviceInstaller.UI.Pages.Sensors;
using Pelvario.DeviceInstaller.UI.Resources;
using Pelvario.DeviceInstaller.UI.ViewModels.Users;
using Rg.Plugins.Popup.Contracts;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using IDevicesRepository = Pelvario.DeviceInstaller.Services.Data.Repositories.IDevicesRepository;
using IToast = Pelvario.DeviceInstaller.UI.Services.IToast;

namespace Pelvario.DeviceInstaller.UI.ViewModels.Sensors
{
  public class SensorDetailViewModel : BaseViewModel
  {
    private readonly IDevicesRepository _devicesRepo;
    private readonly IDevicesApiClient _deviceApiClient;
    private readonly IPopupNavigation _popupNavigation;
    /// <summary>
    /// Tracks the loading of the sensor for Refresh; its ResourceState drives IsBusy.
    /// </summary>
    private readonly ResourceWrapper<Core.Entities.Sensor> _sensor;
    private readonly ILocalizationService _localizationService;
    /// <summary>
    /// Filled once, from the first sensor notification that carries readings; see
    /// OnPropertyChanged.
    /// </summary>
    private List<SensorReading> _sensorReadings;

    public SensorDetailViewModel(
      IDevicesRepository devicesRepo,
      ICommandFactory commandFactory,
      IDevicesApiClient deviceApiClient,
      IPopupNavigation popupNavigation,
      IToast.Factory toastFactory,
      ILocalizationService localizationService,
      IPreferences preferences,
      string deviceSerialNumber,
      Core.Entities.Sensor sensor
    )
    {
      _devicesRepo = devicesRepo;
      _deviceApiClient = deviceApiClient;
      _popupNavigation = popupNavigation;
      _localizationService = localizationService;
      _toastFactory = toastFactory;

      Sensor = sensor;
      // The "Sensor" notification fills SensorReadings with the readings the sensor came with.
      OnPropertyChanged("Sensor");
      // Account and workspace are read only once here, so later preference changes do not reach
      // Refresh or label saves.
      AccountId = preferences.SelectedAccountId;
      Workspace = preferences.Workspace;
      // The wrapper starts with no data. Each data change copies it into Sensor and raises
      // "Sensor" and "IsLabelSet".
      _sensor = new ResourceWrapper<Core.Entities.Sensor>(
        null,
        dataChanged: () =>
        {
          Sensor = _sensor?.Data;
          OnPropertyChanged("Sensor");
          OnPropertyChanged("IsLabelSet");
        },
        stateChanged: () => OnPropertyChanged("IsBusy")
      );
      DeviceSerialNumber = deviceSerialNumber;

      this.Refresh = commandFactory.Create(OnRefresh);
      this.Remove = commandFactory.Create(OnRemove);
      this.SetLabel = commandFactory.Create(OnSetLabel);
    }

    /// <summary>
    /// Matches the constructor's last two parameters, so a caller gives only the device serial
    /// number and the sensor, and whoever provides the delegate supplies the rest.
    /// </summary>
    public delegate SensorDetailViewModel Factory(
      string deviceSerialNumber,
      Core.Entities.Sensor sensor
    );


    protected int AccountId { get; }
    protected string Workspace { get; }

    public string DeviceSerialNumber { get; }
    public Core.Entities.Sensor Sensor { get; private set; }
    /// <summary>
    /// An empty label counts as unset, the same as a null label or a null Sensor.
    /// </summary>
    public bool IsLabelSet => !string.IsNullOrEmpty(Sensor?.Label);

    public bool IsBusy => _sensor.ResourceState == ResourceState.Loading;
    public ICommand Refresh { get; }
    public ICommand Remove { get; }
    public ICommand SetLabel { get; }


    public List<SensorReading> SensorReadings
    {
      get => this._sensorReadings;
      set => this.SetProperty(ref this._sensorReadings, value);
    }

    #region Injected properties

    private Pelvario.DeviceInstaller.UI.Services.IToast.Factory _toastFactory { get; }

    #endregion

    /// <summary>
    /// Passes the current Sensor to the repository and lets the wrapper track the returned request;
    /// when data arrives, the dataChanged callback set up in the constructor replaces Sensor.
    /// </summary>
    private void OnRefresh() =>
      _sensor.SetResource(_devicesRepo.GetSensor(
        AccountId,
        Workspace,
        DeviceSerialNumber,
        Sensor
      ));

    /// <summary>
    /// Starts the remove navigation without awaiting it; Sensor must be non-null here because its
    /// SerialNumber is read directly.
    /// </summary>
    private void OnRemove() =>
      NavigateTo_RemoveSensor(DeviceSerialNumber, Sensor.SerialNumber).ConfigureAwait(false);

    private async Task OnSetLabel(CancellationToken cancellationToken)
    {
      try
      {
        // While a refresh is loading, the label popup is refused and a busy toast is shown
        // instead.
        if (this.IsBusy)
        {
          this.ShowNotification(_localizationService.GetString("SensorDetail_SetLabel_Busy"));
          return;
        }

        SetLabelPopupPage page = new SetLabelPopupPage(_popupNavigation, Sensor?.Label);
        await _popupNavigation.PushAsync(page);
        // Waits until the popup completes its task with the entered label.
        string label = await page.Task;
        // Light sanity check, skip if equal
        if ((!string.IsNullOrWhiteSpace(Sensor?.Label) && string.IsNullOrWhiteSpace(label))
          || (!string.IsNullOrWhiteSpace(label) && Sensor?.Label != label))
        {
          // Reaching here means a non-blank label is being cleared or a non-blank new label
          // differs from the old one. For example, old "A" with new " " clears the label to null,
          // and old "A" with new "B" sets "B". Old null with new "", or old "A" with new "A",
          // changes nothing.
          if (string.IsNullOrWhiteSpace(label))
          {
            label = null;
          }

          // The local sensor and its bindings update before the repository save is awaited, so the
          // screen shows the new label while it is being stored.
          Sensor.Label = label;
          OnPropertyChanged("Sensor");
          OnPropertyChanged("IsLabelSet");
          await _devicesRepo.UpdateSensorLabelAsync(AccountId, Workspace, Sensor, label);
          Log.Information("Set label of sensor " + Sensor.SerialNumber + " to: " + label);
        }
      }
      catch(TaskCanceledException)
      {
        // A TaskCanceledException, for instance from the popup's task, ends the command with a log
        // entry and no toast.
        Log.Information("User cancelled setting sensor label");
      }
      catch(Exception ex)
      {
        // Any other failure, including one from the repository save, shows a generic error toast.
        ShowNotification(_localizationService.GetString("Toast_Error"));
        Log.Error(ex, "Could not create sensor label popup");
      }
    }

    internal static async Task NavigateTo_RemoveSensor(
      string deviceSerialNumber,
      string sensorSerialNumber,
      INavigation navigation,
      RemoveSensorFromNetworkPage.Factory removeSensorPageFactory
    )
    {
      // Wrapping the page in a NavigationPage gives the modal its own navigation stack and bar.
      NavigationPage navigationPage = new NavigationPage(
        removeSensorPageFactory(
          deviceSerialNumber,
          sensorSerialNumber
        )
      );

      await navigation.PushModalAsync(navigationPage);
    }

    /// <summary>
    /// Resolves the navigation service and the page factory from DependencyService, then defers to
    /// the overload above.
    /// </summary>
    internal static Task NavigateTo_RemoveSensor(
      string deviceSerialNumber,
      string sensorSerialNumber
    ) => NavigateTo_RemoveSensor(
      deviceSerialNumber,
      sensorSerialNumber,
      DependencyService.Resolve<INavigation>(),
      DependencyService.Resolve<RemoveSensorFromNetworkPage.Factory>()
    );

    protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      base.OnPropertyChanged(propertyName);
      // Readings are derived only while SensorReadings is still null, so a later Sensor
      // notification, such as one after Refresh, keeps the first list.
      if (propertyName == "Sensor"
        && this.SensorReadings == null)
      {
        if (Sensor?.SensorReadings != null)
        {

          // Keeps one reading per concrete reading type, the one with the latest DateUpdated; two
          // readings of one type plus one of another give a list of two.
          this.SensorReadings =
            Sensor
              .SensorReadings
              .GroupBy(x => x.GetType())
              .Select(g => g.OrderByDescending(x => x.DateUpdated).FirstOrDefault())
              .ToList();
        }
      }
    }

    private void ShowNotification(string message)
    {
      // Posts the toast to the UI thread so that callers on any thread can show it.
      Xamarin.Forms.Device.BeginInvokeOnMainThread(
        () =>
        {
          _toastFactory
            .Invoke(message, IToast.Duration.Short)
            .Show();
        }
      );
    }
  }
}
