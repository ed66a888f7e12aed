/*
 * An empty view model on BaseViewModel, with a no-argument factory delegate.
 */
using Serilog;

namespace Pelvario.DeviceInstaller.UI.ViewModels.Global
{
    public class TermsViewModel : BaseViewModel
    {
        public delegate TermsViewModel Factory();
        
        public TermsViewModel()
        {
            
        }

    }
}
