/*
 * Declares a view model with nothing beyond BaseViewModel's members and a parameterless Factory
 * delegate.
 */
namespace Pelvario.DeviceInstaller.UI.ViewModels.Accounts
{
    public class AccountShellViewModel : BaseViewModel
    {
        public delegate AccountShellViewModel Factory();
    }
}
