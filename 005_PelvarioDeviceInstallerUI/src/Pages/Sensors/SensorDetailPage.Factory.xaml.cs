/*
 * Declares the factory delegate for SensorDetailPage: given a device serial number and a Sensor,
 * it returns a new page, so callers can create the page from those two runtime values.
 */
using Pelvario.DeviceInstaller.Core.Entities;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.UI.Extensions;
using Pelvario.DeviceInstaller.UI.Pages.Sensors;
using Pelvario.DeviceInstaller.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelvario.DeviceInstaller.UI.Models.Menus;
using Pelvario.DeviceInstaller.UI.Pages.Helppages;

namespace Pelvario.DeviceInstaller.UI.Pages.Sensors
{
  public partial class SensorDetailPage : ContentPage
  {
    public delegate SensorDetailPage Factory(string deviceSerialNumber, Sensor sensor);
  }
}
