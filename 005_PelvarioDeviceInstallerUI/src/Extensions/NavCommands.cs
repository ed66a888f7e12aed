using System.Windows.Input;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Extensions
{
    /// <summary>
    /// Navigation commands the pages bind with <c>x:Static</c>.
    /// </summary>
    public static class NavCommands
    {
        public static ICommand NavigateToAboutPage { get; } = new Command(() => App.NavigateTo_About());
    }
}
