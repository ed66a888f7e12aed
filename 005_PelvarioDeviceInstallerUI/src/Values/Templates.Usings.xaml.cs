using Pelvario.DeviceInstaller.IoC;
using Pelvario.DeviceInstaller.Services;
using SyveVik.Devices.Utility;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.DependencyInjection;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Values
{
  public partial class Templates : ResourceDictionary
  {
  }
}
