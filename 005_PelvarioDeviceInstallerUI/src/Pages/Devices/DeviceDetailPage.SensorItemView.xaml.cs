/*
 * Builds in code the view for one sensor row on the device detail page: a white swipe row whose
 * right swipe item removes the sensor and whose tap selects it. Bindings without a source resolve
 * against the row's BindingContext, the sensor item. The two command bindings instead read their
 * command from the object named "_root" and pass the sensor item as the parameter. Colours and
 * converters come from GetResource, which checks the page's resources first and then the
 * application's.
 */
using Pelvario.DeviceInstaller.UI.Extensions;
using Pelvario.DeviceInstaller.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelvario.DeviceInstaller.UI.Pages.Devices
{
    public partial class DeviceDetailPage : BasePage
    {
        private View CreateSensorItemView()
        {
            // The object found under the name "_root" becomes the source of the command bindings,
            // so RemoveSensor and SelectSensor are read from that object rather than from the
            // row's sensor item.
            var root = this.FindByName("_root");
            var altTextColor = GetResource<Color>("Color_Text_Alt");
            var captionSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label));
            var bodySize = Device.GetNamedSize(NamedSize.Body, typeof(Label));

            // The fixed height of 75 keeps every row the same size regardless of which labels are
            // visible.
            var swipeView = new SwipeView
            {
                BackgroundColor = Color.White,
                HeightRequest = 75
            };

            var removeItem = new SwipeItemView
            {
                Content = new ContentView
                {
                    Padding = new Thickness(24, 16),
                    BackgroundColor = Color.Red,
                    Content = new Image
                    {
                        Source = "trash",
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center
                    }
                }
            };
            removeItem.SetBinding(SwipeItemView.CommandProperty, new Binding("RemoveSensor", source: root));
            // The path "." binds the parameter to the whole BindingContext, so the remove command
            // receives the sensor item of the swiped row.
            removeItem.SetBinding(SwipeItemView.CommandParameterProperty, new Binding("."));
            swipeView.RightItems.Add(removeItem);

            var stack = new StackLayout { Spacing = 0 };

            var tapGesture = new TapGestureRecognizer();
            // The tap recognizer sits on the stack, so a tap anywhere on the row content, divider
            // included, runs SelectSensor with the row's sensor item.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("SelectSensor", source: root));
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            stack.GestureRecognizers.Add(tapGesture);

            // A one-unit high box drawn first acts as the separator line at the top of each row.
            stack.Children.Add(new BoxView
            {
                Color = Color.FromHex("#F2F5F7"),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            });

            // Three auto-height rows by three columns: row 0 holds the serial number across all
            // columns, and rows 1 and 2 hold the details. The star column takes whatever width the
            // two auto columns leave.
            var grid = new Grid
            {
                Padding = new Thickness(0, 5, 0, 0),
                RowSpacing = 1,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            var serialNumberLabel = new Label
            {
                TextColor = altTextColor,
                FontFamily = "OpenSans-SemiBold",
                FontSize = captionSize,
                HorizontalTextAlignment = TextAlignment.Center
            };
            serialNumberLabel.SetBinding(Label.TextProperty, new Binding("SerialNumber"));
            Grid.SetRow(serialNumberLabel, 0);
            Grid.SetColumn(serialNumberLabel, 0);
            Grid.SetColumnSpan(serialNumberLabel, 3);
            grid.Children.Add(serialNumberLabel);

            var sensorTypeLabel = new Label { FontSize = bodySize };
            // The "." path hands the whole sensor item to the converter, which produces the type
            // text.
            sensorTypeLabel.SetBinding(Label.TextProperty, new Binding(".", converter: GetResource<IValueConverter>("Converter_SensorType")));
            Grid.SetRow(sensorTypeLabel, 1);
            Grid.SetColumn(sensorTypeLabel, 0);
            grid.Children.Add(sensorTypeLabel);

            var assetNameLabel = new Label
            {
                TextColor = altTextColor,
                FontFamily = "OpenSans-SemiBold",
                FontSize = captionSize
            };
            assetNameLabel.SetBinding(Label.TextProperty, new Binding("AssetName"));
            Grid.SetRow(assetNameLabel, 2);
            Grid.SetColumn(assetNameLabel, 0);
            grid.Children.Add(assetNameLabel);

            var readingValueLabel = new Label
            {
                FontSize = bodySize,
                HorizontalTextAlignment = TextAlignment.End
            };
            // The whole SensorReadings collection goes to the converter looked up by key, so the
            // value is recomputed when that property changes, not when items are added to the
            // collection.
            readingValueLabel.SetBinding(Label.TextProperty, new Binding("SensorReadings", converter: GetResource<IValueConverter>("Converter_MostRecentSensorReadingValue")));
            Grid.SetRow(readingValueLabel, 1);
            Grid.SetColumn(readingValueLabel, 1);
            grid.Children.Add(readingValueLabel);

            var readingDateLabel = new Label
            {
                TextColor = altTextColor,
                FontFamily = "OpenSans-SemiBold",
                FontSize = captionSize,
                HorizontalTextAlignment = TextAlignment.End
            };
            readingDateLabel.SetBinding(Label.TextProperty, new Binding("SensorReadings", converter: GetResource<IValueConverter>("Converter_MostRecentSensorReadingDateTime")));
            Grid.SetRow(readingDateLabel, 2);
            Grid.SetColumn(readingDateLabel, 0);
            Grid.SetColumnSpan(readingDateLabel, 2);
            grid.Children.Add(readingDateLabel);

            // The translated text is obtained once at build time with a null service provider and
            // assigned directly, not bound.
            IMarkupExtension<string> refreshText = new TranslateExtension { Key = "DeviceDetail_Label_RefreshSensorLocally" };
            var refreshLabel = new Label
            {
                Text = refreshText.ProvideValue(null),
                FontSize = captionSize,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                Margin = new Thickness(0, 0, 0, 0)
            };
            // Visibility comes from SensorReadings through the empty-collection converter, and the
            // label spans rows 1 and 2 of the middle column, the same cells used by the reading
            // value and date.
            refreshLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("SensorReadings", converter: GetResource<IValueConverter>("Converter_IsCollectionEmpty")));
            Grid.SetColumn(refreshLabel, 1);
            Grid.SetRow(refreshLabel, 1);
            Grid.SetRowSpan(refreshLabel, 2);
            grid.Children.Add(refreshLabel);

            var chevronImage = new Image
            {
                Source = "chevron_right_primary",
                Margin = new Thickness(10, 0, 0, 0)
            };
            Grid.SetRow(chevronImage, 1);
            Grid.SetColumn(chevronImage, 2);
            Grid.SetRowSpan(chevronImage, 2);
            grid.Children.Add(chevronImage);

            var sensorLabel = new Label
            {
                FontSize = captionSize,
                TextColor = altTextColor
            };
            // The converter parameter is passed as the string "17", not a number, so the converter
            // must parse it.
            sensorLabel.SetBinding(Label.TextProperty, new Binding("Label", converter: GetResource<IValueConverter>("Converter_StringEllipsis"), converterParameter: "17"));
            Grid.SetColumn(sensorLabel, 0);
            Grid.SetRow(sensorLabel, 2);
            grid.Children.Add(sensorLabel);

            stack.Children.Add(grid);
            // The swipe view's content is the stack holding the divider and then the grid.
            swipeView.Content = stack;
            return swipeView;
        }

        /// <summary>
        /// Looks the key up in the page's own Resources first and otherwise uses the
        /// application-wide dictionary. A key missing from both makes the indexer throw, and a
        /// stored value of another type makes the cast throw InvalidCastException.
        /// </summary>
        private T GetResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }
    }
}
