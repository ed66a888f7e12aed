/*
 * Base page for step-by-step sensor workflows shown in a carousel. Pressing back runs the
 * ConfirmCancel command. That command asks the derived page whether to show a confirmation popup,
 * then calls OnCancelConfirmed either at once or after the user confirms. The page's binding
 * context is copied onto every carousel item, and the Canceled and Completed handlers close the
 * page.
 */
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Pages.Popups;
using Pelvario.DeviceInstaller.UI.Views;
using Rg.Plugins.Popup.Contracts;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelvario.DeviceInstaller.UI.Pages.Sensors
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public abstract partial class SensorWorkflowPage : BasePage
  {
    protected CarouselView Carousel => _carousel;
    public ICommand ConfirmCancel { get; }
    protected ILocalizationService LocalizationService { get; }
    protected IPopupNavigation PopupNavigation { get; }

    public SensorWorkflowPage(ILocalizationService localizationService, IPopupNavigation popupNavigation, ICommandFactory commandFactory)
    {
      LocalizationService = localizationService;
      PopupNavigation = popupNavigation;
      ConfirmCancel = commandFactory.Create(OnConfirmCancel);

      InitializeComponent();
    }

    protected override void OnBindingContextChanged()
    {
      base.OnBindingContextChanged();

      // Items get the page's context so their bindings resolve against the view model. ItemsSource
      // must already be set when BindingContext is assigned, as SetUpNetworkPage does, because
      // foreach over a null source throws.
      foreach (var child in Carousel.ItemsSource)
      {
        if (child is BindableObject bindable) bindable.BindingContext = BindingContext;
      }
    }

    protected override bool OnBackButtonPressed()
    {
      // Returning true consumes the back press, so the page closes only through the cancel flow.
      ConfirmCancel.Execute(this);
      return true;
    }

    /// <summary>
    /// Return true to have the popup shown first; the out value is used only in that case.
    /// </summary>
    protected abstract bool ShouldConfirmCancel(out ConfirmPopupPage confirmPopupPage);

    protected abstract void OnCancelConfirmed();
    
    protected virtual async Task OnConfirmCancel(CancellationToken cancellationToken)
    {
      if (ShouldConfirmCancel(out var popup))
      {
        await PopupNavigation.PushAsync(popup);
        // A true result from the popup's task triggers the cancel; any other result leaves the
        // workflow open.
        if (await popup.Task) OnCancelConfirmed();
      }
      else OnCancelConfirmed();
    }

    protected virtual async void ViewModel_Canceled(object sender, EventArgs e)
    {
      // Tries to close the page as a modal first; if that throws, it is popped from the navigation
      // stack instead.
      try { await Navigation.PopModalAsync(); }
      catch (Exception _) { await Navigation.PopAsync(); }
    }

    protected virtual async void ViewModel_Completed(object sender, EventArgs e)
    {
      // Closes the page the same way as a cancel.
      try { await Navigation.PopModalAsync(); }
      catch (Exception _) { await Navigation.PopAsync(); }
    }
  }
}
