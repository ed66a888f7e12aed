/*
 * Builds the sensor detail page in code: a card of bound line items and a remove button, inside a
 * scroll view under pull-to-refresh.
 */
using Pelvario.DeviceInstaller.UI.Effects;
using Pelvario.DeviceInstaller.UI.Extensions;
using Pelvario.DeviceInstaller.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelvario.DeviceInstaller.UI.Pages.Sensors {
    public partial class SensorDetailPage : ContentPage {
        /// <summary>
        /// _root is set first because the no-readings tap binds ReadSensorData on the page itself,
        /// not on the binding context.
        /// </summary>
        private void InitializeComponent() {
            _root = this;
            Title = Translate("SensorDetail_Title");

            var helpItem = new ToolbarItem { IconImageSource = "help" };
            helpItem.SetValue(MenuItem.CommandProperty, NavCommands.NavigateToAboutPage);
            ToolbarItems.Add(helpItem);

            var itemsStack = new StackLayout { Style = Resource<Style>("LineItems_StackLayout") };

            // Serial number
            var serialGrid = CreateLineItemGrid();
            var serialValue = new Label { Style = Resource<Style>("LineItem_Value") };
            serialValue.SetBinding(Label.TextProperty, "Sensor.SerialNumber");
            serialGrid.Children.Add(serialValue);
            serialGrid.Children.Add(CreateKeyLabel("SensorDetail_Label_SerialNumber"));
            itemsStack.Children.Add(serialGrid);
            itemsStack.Children.Add(CreateDivider());

            // Label
            var labelGrid = CreateLineItemGrid();
            var setLabelTap = new TapGestureRecognizer();
            setLabelTap.SetBinding(TapGestureRecognizer.CommandProperty, "SetLabel");
            labelGrid.GestureRecognizers.Add(setLabelTap);
            var setLabelPrompt = new Label {
                Text = Translate("SensorDetail_Label_SetLabel"),
                Style = Resource<Style>("LineItem_Value_Tappable")
            };
            setLabelPrompt.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLabelSet", converter: Resource<IValueConverter>("Converter_Negate")));
            labelGrid.Children.Add(setLabelPrompt);
            var labelValue = new Label { Style = Resource<Style>("LineItem_Value") };
            labelValue.SetBinding(Label.TextProperty, "Sensor.Label");
            labelValue.SetBinding(VisualElement.IsVisibleProperty, "IsLabelSet");
            labelGrid.Children.Add(labelValue);
            labelGrid.Children.Add(CreateKeyLabel("SensorDetail_Label_Label"));
            labelGrid.Children.Add(new Image { Source = "chevron_right_primary", Style = Resource<Style>("LineItem_Image") });
            itemsStack.Children.Add(labelGrid);
            itemsStack.Children.Add(CreateDivider());

            // Sensor type
            var typeGrid = CreateLineItemGrid();
            var typeValue = new Label { Style = Resource<Style>("LineItem_Value") };
            typeValue.SetBinding(Label.TextProperty, new Binding("Sensor", converter: Resource<IValueConverter>("Converter_SensorType")));
            typeGrid.Children.Add(typeValue);
            typeGrid.Children.Add(CreateKeyLabel("SensorDetail_Label_SensorType"));
            itemsStack.Children.Add(typeGrid);
            itemsStack.Children.Add(CreateDivider());

            // Model
            var modelGrid = CreateLineItemGrid();
            var modelValue = new Label { Style = Resource<Style>("LineItem_Value") };
            modelValue.SetBinding(Label.TextProperty, new Binding("Sensor.Model", converter: Resource<IValueConverter>("Converter_LocalizedStringFormat_SensorModel")));
            modelGrid.Children.Add(modelValue);
            modelGrid.Children.Add(CreateKeyLabel("SensorDetail_Label_Model"));
            itemsStack.Children.Add(modelGrid);

            // Software version
            var softwareDivider = CreateDivider();
            softwareDivider.SetBinding(VisualElement.IsVisibleProperty, new Binding("Sensor.SoftwareVersion", converter: Resource<IValueConverter>("Converter_StringNotEmpty")));
            itemsStack.Children.Add(softwareDivider);
            var softwareGrid = CreateLineItemGrid();
            softwareGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Sensor.SoftwareVersion", converter: Resource<IValueConverter>("Converter_StringNotEmpty")));
            var softwareValue = new Label { Style = Resource<Style>("LineItem_Value") };
            softwareValue.SetBinding(Label.TextProperty, new Binding(
                "Sensor.SoftwareVersion",
                converter: Resource<IValueConverter>("Converter_NullToPlaceholder"),
                converterParameter: Translate("Placeholder_NoSoftwareVersion")));
            softwareGrid.Children.Add(softwareValue);
            softwareGrid.Children.Add(CreateKeyLabel("SensorDetail_Label_Software"));
            itemsStack.Children.Add(softwareGrid);

            // Readings
            var readingsView = new RepeaterView { Style = Resource<Style>("LineItems_StackLayout") };
            readingsView.SetBinding(VisualElement.IsVisibleProperty, new Binding("SensorReadings", converter: Resource<IValueConverter>("Converter_CollectionAny")));
            readingsView.SetBinding(RepeaterView.ItemsSourceProperty, "SensorReadings");
            readingsView.SetValue(RepeaterView.ItemTemplateProperty, new DataTemplate(LoadSensorReadingTemplate));
            itemsStack.Children.Add(readingsView);

            // No readings
            var noReadingsDivider = CreateDivider();
            noReadingsDivider.SetBinding(VisualElement.IsVisibleProperty, new Binding("SensorReadings", converter: Resource<IValueConverter>("Converter_IsCollectionEmpty")));
            itemsStack.Children.Add(noReadingsDivider);
            var noReadingsGrid = CreateLineItemGrid();
            noReadingsGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("SensorReadings", converter: Resource<IValueConverter>("Converter_IsCollectionEmpty")));
            var readSensorTap = new TapGestureRecognizer();
            readSensorTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ReadSensorData", source: _root));
            noReadingsGrid.GestureRecognizers.Add(readSensorTap);
            noReadingsGrid.Children.Add(new Label {
                Text = Translate("SensorDetail_Label_NoReadings"),
                Style = Resource<Style>("LineItem_Single")
            });
            var refreshImage = new Image { Source = "refresh", Style = Resource<Style>("LineItem_Image") };
            refreshImage.Effects.Add(new TintImageEffect { TintColor = Resource<Color>("Color_Primary") });
            noReadingsGrid.Children.Add(refreshImage);
            itemsStack.Children.Add(noReadingsGrid);

            var card = new CardView { VerticalOptions = LayoutOptions.Start };
            card.SetValue(ContentView.ContentProperty, itemsStack);

            var removeButton = new Button {
                Text = Translate("RemoveSensor_Title"),
                Style = Resource<Style>("Button_Primary"),
                BackgroundColor = Color.Red
            };
            removeButton.SetBinding(Button.CommandProperty, "Remove");

            var contentStack = new StackLayout { Style = Resource<Style>("StackLayout_PageContent") };
            contentStack.Children.Add(card);
            contentStack.Children.Add(removeButton);

            var containerStack = new StackLayout { Style = Resource<Style>("StackLayout_PageContainer") };
            containerStack.Children.Add(contentStack);

            var scrollView = new ScrollView { Content = containerStack };

            var refreshView = new RefreshView();
            refreshView.SetBinding(RefreshView.CommandProperty, "Refresh");
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.OneWay));
            refreshView.SetValue(ContentView.ContentProperty, scrollView);

            Content = refreshView;
        }

        private Grid CreateLineItemGrid() {
            return new Grid { Style = Resource<Style>("LineItem_Grid") };
        }

        private Label CreateKeyLabel(string translationKey) {
            return new Label {
                Text = Translate(translationKey),
                Style = Resource<Style>("LineItem_Key")
            };
        }

        private BoxView CreateDivider() {
            return new BoxView { Style = Resource<Style>("LineItem_Divider") };
        }

        /// <summary>
        /// Calls the translate markup extension directly with a null service provider.
        /// </summary>
        private static string Translate(string key) {
            return ((IMarkupExtension<string>)new TranslateExtension { Key = key }).ProvideValue(null);
        }

        /// <summary>
        /// Page resources take precedence over application resources. The cast throws if the stored
        /// value is not a T.
        /// </summary>
        private T Resource<T>(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value)) {
                return (T)value;
            }
            return (T)Application.Current.Resources[key];
        }
    }
}
