// Stand-in for the phone platform's app information, dialer, mail composer, settings screen and
// alert service: the phone prints what it would open.
using System;
using Autofac;
using Pelvario.DeviceInstaller.UI.PopupsPages;
using Pelvario.DeviceInstaller.UI.Services;
using Xamarin.Forms;

namespace Phone.Stub
{
    public class PhoneAppInfo : AppInfo
    {
        public override string VersionName => typeof(Pelvario.DeviceInstaller.UI.App).Assembly.GetName().Version?.ToString(3);

        public override long BuildNumber => typeof(Pelvario.DeviceInstaller.UI.App).Assembly.GetName().Version?.Revision ?? 0;
    }

    public class PhoneDeviceInfo : DeviceInfo
    {
        public override string OSVersion => Environment.OSVersion.VersionString;
    }

    /// <summary>
    /// Dials and writes mail through the phone's apps, as the platform's Communications does.
    /// </summary>
    public class PhoneCommunications : Communications
    {
        public override void Dial(string phoneNumber) => Xamarin.Essentials.Launcher.TryOpenAsync("tel:" + phoneNumber);

        public override void Email(string emailAddress, string subject = null) =>
            Xamarin.Essentials.Email.ComposeAsync(new Xamarin.Essentials.EmailMessage { To = new System.Collections.Generic.List<string> { emailAddress }, Subject = subject });
    }

    public class PhoneSettings : IDeviceSetttingsService
    {
        public void OpenSettings() => Console.WriteLine("(phone opens its network settings)");
    }

    /// <summary>
    /// Alerts for App.PushResetDevicePopup, shown as the page's alert.
    /// </summary>
    public class PhonePopupService : IPopupService
    {
        public void DisplayAlert(string title, string message) => Application.Current.MainPage.DisplayAlert(title, message, "OK");
    }

    public static class PhoneServices
    {
        public static void Register(ContainerBuilder builder)
        {
            builder.RegisterType<PhoneAppInfo>().As<AppInfo>().SingleInstance();
            builder.RegisterType<PhoneDeviceInfo>().As<DeviceInfo>().SingleInstance();
            builder.RegisterType<PhoneCommunications>().As<Communications>().SingleInstance();
            DependencyService.RegisterSingleton<IDeviceSetttingsService>(new PhoneSettings());
        }
    }
}
