using System.Linq;
using Autofac;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Helpers;
using Pelvario.DeviceInstaller.UI.Helpers.Diagnostics;
using Pelvario.DeviceInstaller.UI.Services;
using Pelvario.DeviceInstaller.UI.Services.Implementations;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Ioc
{
    /// <summary>
    /// Registers the UI's pages, view models, commands, helpers and services. Every page and view
    /// model is registered as itself, so the nested Factory delegates resolve (Autofac matches
    /// their parameters to constructor parameters by name).
    /// </summary>
    public class UiModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            var assembly = typeof(UiModule).Assembly;

            builder.RegisterAssemblyTypes(assembly)
                .Where(t => !t.IsAbstract && !t.IsGenericTypeDefinition
                            && (typeof(Page).IsAssignableFrom(t) && t.Namespace.StartsWith("Pelvario.DeviceInstaller.UI.Pages")
                                || t.Name.EndsWith("ViewModel") && t.Namespace.StartsWith("Pelvario.DeviceInstaller.UI.ViewModels")))
                .AsSelf();

            builder.RegisterType<LocalizationService>().As<ILocalizationService>().SingleInstance();
            builder.RegisterType<Preferences>().As<IPreferences>().SingleInstance();
            builder.RegisterType<SecureStorage>().As<ISecureStorage>().SingleInstance();
            builder.RegisterType<CommandFactory>().As<ICommandFactory>().SingleInstance();
            builder.RegisterType<Toast>().As<IToast>();
            builder.RegisterType<Snackbar>().As<ISnackbar>();
            builder.RegisterType<DiagnosticsLogger>().As<IDiagnosticsLogger>();
            builder.RegisterType<NotificationHelper>().As<INotificationHelper>();
            builder.RegisterType<KeyboardHelper>().As<IKeyboardHelper>();
            builder.RegisterType<DiagnosticsHelper>().As<IDiagnosticsHelper>();
            builder.RegisterType<DeviceInstallerHelper>().AsSelf();

            builder.Register(c => PopupNavigation.Instance).As<IPopupNavigation>().ExternallyOwned();
            // Read when asked, so it is always the navigation of the page shown now.
            builder.Register(c => Application.Current.MainPage.Navigation).As<INavigation>().ExternallyOwned();
        }
    }
}
