/*
 * Builds in code the view for one sensor reading: a divider stacked above a grid that shows the
 * reading's value, its update time and a tinted refresh icon. Tapping anywhere on the grid runs
 * the page's ReadSensorData command. Every style, converter and color comes from
 * FindTemplateResource, which checks page resources before application resources.
 */
namespace Pelvario.DeviceInstaller.UI.Pages.Sensors {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Pelvario.DeviceInstaller.UI.Effects;
    
    
    public partial class SensorDetailPage : Xamarin.Forms.ContentPage {
        
        private object LoadSensorReadingTemplate() {
            StackLayout stackLayout = new StackLayout();
            stackLayout.Style = (Style)FindTemplateResource("LineItems_StackLayout");

            BoxView divider = new BoxView();
            divider.Style = (Style)FindTemplateResource("LineItem_Divider");
            stackLayout.Children.Add(divider);

            Grid grid = new Grid();
            grid.Style = (Style)FindTemplateResource("LineItem_Grid");

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            // The source is the page itself, so the command comes from the page while the labels
            // bind to the reading in the binding context.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ReadSensorData", source: this));
            grid.GestureRecognizers.Add(tapGestureRecognizer);

            Label valueLabel = new Label();
            // Path "." passes the whole reading object to the converter, not one property.
            valueLabel.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)FindTemplateResource("Converter_SensorReadingValue")));
            valueLabel.Style = (Style)FindTemplateResource("LineItem_Value");
            grid.Children.Add(valueLabel);

            Label dateLabel = new Label();
            dateLabel.SetBinding(Label.TextProperty, new Binding("DateUpdated", converter: (IValueConverter)FindTemplateResource("Converter_LocalDate"), converterParameter: "g"));
            dateLabel.Style = (Style)FindTemplateResource("LineItem_Key");
            grid.Children.Add(dateLabel);

            Image refreshImage = new Image();
            refreshImage.Source = "refresh";
            refreshImage.Style = (Style)FindTemplateResource("LineItem_Image");
            TintImageEffect tintImageEffect = new TintImageEffect();
            tintImageEffect.TintColor = (Color)FindTemplateResource("Color_Primary");
            refreshImage.Effects.Add(tintImageEffect);
            grid.Children.Add(refreshImage);

            stackLayout.Children.Add(grid);
            return stackLayout;
        }

        private object FindTemplateResource(string key) {
            // Page-level entries shadow application entries with the same key; a null Resources
            // dictionary skips straight to the application lookup.
            if (Resources != null && Resources.TryGetValue(key, out object value)) {
                return value;
            }
            // The application dictionary's indexer throws when the key is absent.
            return Application.Current.Resources[key];
        }
    }
}
