using Autofac;
using Autofac.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Pelvario.DeviceInstaller.Core.Messages;
using System.Net.Http;
using Pelvario.DeviceInstaller.Services.AppSettingsConfig;
using Pelvario.DeviceInstaller.Services.Auth;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data.Remote;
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
        private readonly AppSettings _settings;
        private readonly SplitConfig _splitConfig;

        /// <summary>
        /// Creates the module for one environment.
        /// </summary>
        /// <param name="settings">The back end's addresses; a sign-in host, when set, replaces the
        /// development sign-in endpoint.</param>
        /// <param name="splitConfig">The feature-flag settings to use.</param>
        public ServicesModule(AppSettings settings, SplitConfig splitConfig)
        {
            _settings = settings;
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
            builder.RegisterType<AccountsRepository>().As<IAccountsRepository>().SingleInstance();

            builder.RegisterInstance(_settings);
            builder.RegisterInstance(_settings.AuthHost != null ? new AuthConfig.Local(_settings.AuthHost) : new AuthConfig.Dev()).As<AuthConfig>();
            builder.RegisterType<AuthService>().As<IAuthService>().AsSelf().SingleInstance();
            builder.RegisterType<LegalService>().As<ILegalService>().SingleInstance();

            // The API clients send the signed-in account's token, refreshed when it runs out.
            builder.Register(c => new DevicesApiClient(_settings.ApiBaseAddress, new HttpClient(c.Resolve<IAuthService>().CreateHandler())))
                .As<IDevicesApiClient>().SingleInstance();
            builder.Register(c => new AssetsApiClient(_settings.ApiBaseAddress, new HttpClient(c.Resolve<IAuthService>().CreateHandler())))
                .As<IAssetsApiClient>().SingleInstance();
            builder.Register(c => new AccountsApiClient(_settings.ApiBaseAddress, new HttpClient(c.Resolve<IAuthService>().CreateHandler())))
                .As<IAccountsApiClient>().SingleInstance();
            builder.Register(c => new OcrApiClient(_settings.ApiBaseAddress, new HttpClient(c.Resolve<IAuthService>().CreateHandler())))
                .As<IOcrApiClient>().SingleInstance();

            builder.RegisterInstance(_splitConfig).As<SplitConfig>();
            // Started with the container, so the flags are there when the first screen asks.
            builder.RegisterType<SplitService>().As<ISplitService>().SingleInstance().AutoActivate().OnActivated(e => e.Instance.Initialize());

            builder.Register(c => new AssetIdMultiParser(new UsAssetIdParser(), new EuAssetIdParser(), new IsoAssetIdParser()))
                .As<IAssetIdParser>().SingleInstance();

            builder.RegisterType<ESeriesEnumerationResolver>().As<IESeriesEnumerationResolver>().SingleInstance();
            builder.RegisterType<ESeriesNfcDeviceService>().As<IESeriesNfcDeviceService>().SingleInstance();
            builder.RegisterType<ESeriesNfcSensorService>().As<IESeriesNfcSensorService>().SingleInstance();
            // IESeriesNfcDevice.Factory(nfcDevice) creates one per connected tag.
            builder.RegisterType<ESeriesNfcDevice>().As<IESeriesNfcDevice>();
        }
    }
}
