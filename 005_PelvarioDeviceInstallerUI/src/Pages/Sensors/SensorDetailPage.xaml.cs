/*
 * Shows one sensor's details and lets the user read fresh data for it. The constructor builds the
 * read command, loads the XAML and binds the page to a view model made by the injected factory.
 * Running the command opens a modal reading page through the static helpers, waits for that page
 * to finish, and stores the returned readings on the view model.
 */
using System.Threading;
using System.Threading.Tasks;

using Pelvario.DeviceInstaller.Core.Entities;
using Pelvario.DeviceInstaller.Core.Models;
using Pelvario.DeviceInstaller.UI.ViewModels.Sensors;

using Rg.Plugins.Popup.Contracts;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Serilog;
using Pelvario.DeviceInstaller.UI.Commands;
using System.Collections.Generic;

namespace Pelvario.DeviceInstaller.UI.Pages.Sensors
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorDetailPage : ContentPage
    {
        private readonly Sensor _sensor;
        private Page _root;
        private readonly IPopupNavigation _popupNavigation;

        public SensorDetailViewModel ViewModel { get; }
        public ICommand ReadSensorData { get; }

        public SensorDetailPage(
            IPopupNavigation popupNavigation,
            ICommandFactory commandFactory,
            SensorDetailViewModel.Factory viewModelFactory,
            string deviceSerialNumber,
            Sensor sensor)
        {
            _popupNavigation = popupNavigation;
            _sensor = sensor;

            // Assigned before InitializeComponent, so the property is already set while the XAML
            // is loaded.
            ReadSensorData = commandFactory.Create(OnReadSensorData);

            InitializeComponent();

            // The page's binding context and its ViewModel property hold the same instance.
            BindingContext = ViewModel = viewModelFactory(deviceSerialNumber, sensor);
        }

        private async Task OnReadSensorData(CancellationToken cancellationToken)
        {
            try
            {
                // The await completes only when the reading page's Task finishes, so the readings
                // are replaced after that modal flow ends.
                ViewModel.SensorReadings = await NavigateTo_ReadSensorData(ViewModel.DeviceSerialNumber, ViewModel.Sensor);
            } 
            catch(TaskCanceledException ex)
            {
                // On cancellation the earlier readings stay in place and only a warning is logged;
                // other exceptions are not caught here.
                Log.Warning(ex, "Canceled reading sensor data");
            }
        }

        internal static async Task<List<SensorReading>> NavigateTo_ReadSensorData(
            INavigation navigation,
            ReadSensorDataPage.Factory pageFactory,
            string deviceSerialNumber,
            ISensorIdentifier sensor)
        {
            // A single-element array, so the reading page deals with just this sensor.
            var readSensorDataPage = pageFactory(deviceSerialNumber, new[] { sensor }, string.Empty, string.Empty);

            // The modal is wrapped in a NavigationPage, which gives it its own navigation stack.
            await navigation.PushModalAsync(new NavigationPage(readSensorDataPage));

            // The page's result is looked up by the sensor's serial number to get that sensor's
            // readings.
            return (await readSensorDataPage.Task)[sensor.SerialNumber];
        }

        /// <summary>
        /// Resolves the navigation service and the page factory through DependencyService, then
        /// calls the overload above.
        /// </summary>
        internal static Task<List<SensorReading>> NavigateTo_ReadSensorData(
            string deviceSerialNumber,
            ISensorIdentifier sensor) => NavigateTo_ReadSensorData(
                DependencyService.Resolve<INavigation>(),
                DependencyService.Resolve<ReadSensorDataPage.Factory>(),
                deviceSerialNumber, 
                sensor);
    }
}
