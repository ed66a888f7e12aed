/*
 * Builds the start page and the view helpers that the unit pages share. The page shows a status
 * line, the unit read over NFC and four buttons. Every one of these is bound by path to the view
 * model set as its binding context. PageViews creates each bound view, so the paths are checked
 * only at run time. A path the view model lacks shows nothing.
 */
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.UI.ViewModels;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Pages
{
    /// <summary>
    /// The start page (shown through GenericPage): the unit read over NFC, and the ways on.
    /// </summary>
    public class TagScanningPage : ContentPage
    {
        public TagScanningPage(ILocalizationService localizationService)
        {
            Title = localizationService.GetString("TagScanning_Title");
            // The commission and configuration buttons pass "HasUnit" as their visibility path, so
            // they show only while that property is true. The scan and continue buttons are always
            // shown.
            Content = new StackLayout
            {
                Padding = 16,
                Children =
                {
                    PageViews.Bound(new Label(), "Status"),
                    PageViews.Field(localizationService.GetString("TagScanning_Label_Serial"), "UnitInfo.SerialNumber"),
                    PageViews.Field(localizationService.GetString("TagScanning_Label_Model"), "UnitInfo.Model"),
                    PageViews.Field(localizationService.GetString("TagScanning_Label_Board"), "UnitInfo.BoardNumber"),
                    PageViews.Button(localizationService.GetString("TagScanning_Button_Scan"), "Scan"),
                    PageViews.Button(localizationService.GetString("TagScanning_Button_Commission"), "CommissionNewDevice", "HasUnit"),
                    PageViews.Button(localizationService.GetString("TagScanning_Button_Configuration"), "DeviceConfiguration", "HasUnit"),
                    PageViews.Button(localizationService.GetString("TagScanning_Button_Continue"), "Continue"),
                }
            };
        }

        /// <summary>
        /// Appearing and disappearing are forwarded only when the binding context is a
        /// BaseViewModel.
        /// </summary>
        protected override void OnAppearing() => (BindingContext as BaseViewModel)?.OnAppearing();

        protected override void OnDisappearing() => (BindingContext as BaseViewModel)?.OnDisappearing();
    }

    /// <summary>
    /// The bound views the three unit pages are made of.
    /// </summary>
    internal static class PageViews
    {
        public static View Bound(Label label, string path)
        {
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        /// <summary>
        /// A caption and its value side by side. The caption is fixed text and only the value label
        /// is bound.
        /// </summary>
        public static View Field(string caption, string path) => new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Children = { new Label { Text = caption }, Bound(new Label(), path) }
        };

        /// <summary>
        /// Binds the button's command to the given path on the binding context.
        /// </summary>
        public static View Button(string text, string commandPath, string isVisiblePath = null)
        {
            var button = new Button { Text = text };
            button.SetBinding(Xamarin.Forms.Button.CommandProperty, commandPath);
            // Without a visibility path the button keeps the default IsVisible and is always
            // shown. With one, it follows that bound property.
            if (isVisiblePath != null)
                button.SetBinding(VisualElement.IsVisibleProperty, isVisiblePath);
            return button;
        }
    }
}
