using System;
using Pelvario.DeviceInstaller.Core.Messages;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Pages
{
    /// <summary>
    /// A navigation page showing TPage bound to a TViewModel; the view model is created from the
    /// container with the messages the pages share.
    /// </summary>
    public class GenericPage<TPage, TViewModel> : NavigationPage
        where TPage : Page
        where TViewModel : class
    {
        public GenericPage(IMessages messages)
            : base(DependencyService.Resolve<TPage>())
        {
            RootPage.BindingContext = DependencyService.Resolve<Func<IMessages, TViewModel>>()(messages);
        }
    }
}
