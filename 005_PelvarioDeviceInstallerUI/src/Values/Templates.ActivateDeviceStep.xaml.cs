/*
 * Builds an activation page entirely in code: a heading, a formatted body, a centred image and one
 * primary button, wrapped in a scroll view. Their content comes from bindings to the inherited
 * binding context, and styles and the converter come from FindResource.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelvario.DeviceInstaller.UI.Values
{
	public partial class Templates : ResourceDictionary
	{
		#region Methods

		private object CreateActivateDevicePageLayout()
		{
			var container = new StackLayout { Style = (Style)FindResource("StackLayout_PageContainer") };
			var content = new StackLayout { Style = (Style)FindResource("StackLayout_PageContent") };

			var heading = new Label { Style = (Style)FindResource("Label_Heading") };
			heading.SetBinding(Label.TextProperty, "Heading");
			content.Children.Add(heading);

			var body = new Label();
			body.SetBinding(Label.FormattedTextProperty, "Body");
			content.Children.Add(body);

			var image = new Image
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center
			};
			image.SetBinding(Image.SourceProperty, "ImageSource");

			// The wrapper, not the image, expands to take leftover vertical space, so the image
			// stays centred in whatever room remains.
			var imageContainer = new ContentView
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, 15, 0, 37),
				Content = image
			};
			content.Children.Add(imageContainer);

			var buttons = new StackLayout { Style = (Style)FindResource("Layout_Buttons") };
			// The buttons are hidden while IsLoading is true, because the negate converter inverts
			// it before it reaches IsVisible.
			buttons.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading", converter: (IValueConverter)FindResource("Converter_Negate")));

			var primaryButton = new Button { Style = (Style)FindResource("Button_Primary") };
			primaryButton.SetBinding(Button.TextProperty, "PrimaryButtonText");
			primaryButton.SetBinding(Button.CommandProperty, "Command");
			primaryButton.SetBinding(Button.CommandParameterProperty, "CommandParameter");
			buttons.Children.Add(primaryButton);

			content.Children.Add(buttons);
			container.Children.Add(content);

			return new ScrollView { Content = container };
		}

		private object FindResource(string key)
		{
			// Keys in this dictionary take precedence; any other key is read from the
			// application-wide resources.
			if (TryGetValue(key, out var value))
				return value;

			return Application.Current.Resources[key];
		}

		#endregion
	}
}
