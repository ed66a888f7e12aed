using System;
using Autofac;
using Pelvario.DeviceInstaller.IoC.Modules;
using Pelvario.DeviceInstaller.Services.AppSettingsConfig;
using Pelvario.DeviceInstaller.Services.Other;
using Xamarin.Forms.Internals;

namespace Pelvario.DeviceInstaller.UI.Ioc
{
    /// <summary>
    /// The app's composition root: the services, the UI, then what the platform adds (the NFC
    /// adapter, AppInfo, DeviceInfo, Communications). DependencyService.Resolve is pointed at the
    /// container it builds.
    /// </summary>
    public static class AppContainer
    {
        public static IContainer Build(AppSettings settings, SplitConfig splitConfig, Action<ContainerBuilder> registerPlatform)
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new ServicesModule(settings, splitConfig));
            builder.RegisterModule(new UiModule());
            registerPlatform?.Invoke(builder);

            var container = builder.Build();
            DependencyResolver.ResolveUsing(t => container.ResolveOptional(t));
            return container;
        }
    }
}
