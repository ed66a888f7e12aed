/*
 * Builds the device edit page by loading its XAML layout, creating a view model from the given
 * device fields through the supplied factory, and binding the page to that view model.
 */
using System;

using Pelvario.DeviceInstaller.UI.ViewModels.Devices;
using Pelvario.DeviceInstaller.UI.Views;

using Xamarin.Forms.Xaml;

namespace Pelvario.DeviceInstaller.UI.Pages.Devices {

    public partial class DeviceDetailPage : BasePage {

        public DeviceDetailPage(DeviceDetailViewModel.Factory viewModelFactory,
                                string serialNumber,
                                string model,
                                DateTime lastReportedIn,
                                string location,
                                string side) {
            this.InitializeComponent();
            // The five device values go to the view-model factory in the order they arrived.
            DeviceDetailViewModel viewModel = viewModelFactory(serialNumber, model, lastReportedIn, location, side);
            this.BindingContext = viewModel;
            this.Title = "Edit Device";
        }

        /// <summary>
        /// This signature omits the constructor's view-model factory parameter.
        /// </summary>
        public delegate DeviceDetailPage Factory(string serialNumber, string model, DateTime lastReportedIn, string location, string side);
    }
}
