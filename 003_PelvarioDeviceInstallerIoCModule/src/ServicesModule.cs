using Autofac;
using Autofac.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Pelvario.DeviceInstaller.Core.Messages;
using Pelvario.DeviceInstaller.Services.Auth;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data.Repositories;
using Pelvario.DeviceInstaller.Services.NFC;
using Pelvario.DeviceInstaller.Services.OCR;
using Pelvario.DeviceInstaller.Services.Other;
using SQLite;
using SyveVik.Devices.ESeries.Abstractions.Messages.Enumerations;
using SyveVik.Devices.ESeries.Enumerations.Default.Factories;

namespace Pelvario.DeviceInstaller.IoC.Modules
{
    /// <summary>
    /// Registers the services of Pelvario.DeviceInstaller.Services: the local database, the
    /// repositories, sign-in, the API clients, the NFC services, the asset-ID parsers, feature
    /// flags and the mapper. The platform registers INfcAdapter; the UI registers IPreferences,
    /// ISecureStorage and ILocalizationService.
    /// </summary>
    public class ServicesModule : Module
    {
        private readonly AuthConfig _authConfig;
        private readonly SplitConfig _splitConfig;

        /// <summary>
        /// Creates the module for one environment.
        /// </summary>
        /// <param name="authConfig">The sign-in endpoint to use.</param>
        /// <param name="splitConfig">The feature-flag settings to use.</param>
        public ServicesModule(AuthConfig authConfig, SplitConfig splitConfig)
        {
            _authConfig = authConfig;
            _splitConfig = splitConfig;
        }

        /// <summary>
        /// Adds the registrations to the builder.
        /// </summary>
        /// <param name="builder">The container builder.</param>
        protected override void Load(ContainerBuilder builder)
        {
            builder.Populate(new ServiceCollection().ConfigureAutomapper());

            builder.RegisterType<MessageStore>().As<IMessages>().SingleInstance();

            // One connection for the app, its tables created on first use.
            builder.Register(c =>
            {
                var profile = new DbProfile();
                var db = new SQLiteConnection(profile.GetDbPath());
                profile.CreateSchema(db);
                return db;
            }).SingleInstance();
            builder.RegisterType<AccountsDao>().As<IAccountsDao>().SingleInstance();
            builder.RegisterType<DevicesDao>().As<IDevicesDao>().SingleInstance();
            builder.RegisterType<SensorsReadingsDao>().As<ISensorsReadingsDao>().SingleInstance();
            builder.RegisterType<DevicesRepository>().As<IDevicesRepository>().SingleInstance();

            builder.RegisterInstance(_authConfig).As<AuthConfig>();
            builder.RegisterType<AuthService>().As<IAuthService>().AsSelf().SingleInstance();

            builder.RegisterInstance(_splitConfig).As<SplitConfig>();
            // Started once, when first asked for.
            builder.RegisterType<SplitService>().As<ISplitService>().SingleInstance().OnActivated(e => e.Instance.Initialize());

            builder.Register(c => new AssetIdMultiParser(new UsAssetIdParser(), new EuAssetIdParser(), new IsoAssetIdParser()))
                .As<IAssetIdParser>().SingleInstance();

            builder.RegisterType<ESeriesEnumerationResolver>().As<IESeriesEnumerationResolver>().SingleInstance();
            builder.RegisterType<ESeriesNfcDeviceService>().As<IESeriesNfcDeviceService>().SingleInstance();
            builder.RegisterType<ESeriesNfcSensorService>().As<IESeriesNfcSensorService>().SingleInstance();
            // IESeriesNfcDevice.Factory(nfcDevice) creates one per connected tag.
            builder.RegisterType<ESeriesNfcDevice>().As<IESeriesNfcDevice>();
            builder.RegisterType<NfcHelper>().As<INfcHelper>();
        }
    }
}
