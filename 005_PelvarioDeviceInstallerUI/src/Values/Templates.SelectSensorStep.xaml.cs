/*
 * Builds, in code, the view tree for the sensor serial number step. A scroll view wraps a page
 * container and a content stack that holds an image, a round camera scan button, a divider label,
 * a labelled serial-number entry and a bottom submit button. Both buttons reach the inherited
 * binding context through command bindings, and the submit button passes the entry's text as its
 * parameter. Styles and colours come from FindResource, which searches the parent values before
 * the application resources, and every shown string goes through Translate.
 */
using System.Collections.Generic;
using Pelvario.DeviceInstaller.UI.Extensions;
using Pelvario.DeviceInstaller.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Pelvario.DeviceInstaller.UI.Values
{
	public partial class Templates : ResourceDictionary
	{
		private sealed partial class SerialNumberTemplate
		{
			internal object LoadDataTemplate()
			{
				var scrollView = new ScrollView();
				var pageContainer = new StackLayout();
				var pageContent = new StackLayout();
				var layoutCapture = new StackLayout();
				var serialNumberEntry = new LabelledEntry();

				// The name scope is attached to the scroll view, so the two registered elements
				// can be looked up by name from the template root. StyleId is set only while it is
				// still null, which keeps any value already assigned.
				var nameScope = new NameScope();
				NameScope.SetNameScope(scrollView, nameScope);
				((INameScope)nameScope).RegisterName("_layoutCapture", layoutCapture);
				if (layoutCapture.StyleId == null)
				{
					layoutCapture.StyleId = "_layoutCapture";
				}
				((INameScope)nameScope).RegisterName("serialNumberEntry", serialNumberEntry);
				if (serialNumberEntry.StyleId == null)
				{
					serialNumberEntry.StyleId = "serialNumberEntry";
				}

				pageContainer.Style = (Style)FindResource("StackLayout_PageContainer");
				pageContainer.VerticalOptions = LayoutOptions.FillAndExpand;

				pageContent.Style = (Style)FindResource("StackLayout_PageContent");
				pageContent.VerticalOptions = LayoutOptions.FillAndExpand;

				var sensorImage = new Image
				{
					Source = "scan_sensor_serial_number",
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					Margin = new Thickness(20, 0, 0, 0)
				};
				pageContent.Children.Add(sensorImage);

				layoutCapture.VerticalOptions = LayoutOptions.Center;
				layoutCapture.Margin = new Thickness(0, 20);
				layoutCapture.Spacing = 10;

				var scanButton = new ImageButton
				{
					Source = "camera_light"
				};
				// No source is given, so the path resolves against whatever binding context the
				// scroll view inherits when the template is used.
				scanButton.SetBinding(ImageButton.CommandProperty, new Binding("ScanBarcodeCommand"));
				scanButton.BackgroundColor = (Color)FindResource("Color_Primary");
				scanButton.WidthRequest = 54;
				scanButton.HeightRequest = 54;
				// A corner radius of 27 is half the 54 width and height, which makes the button a
				// circle.
				scanButton.CornerRadius = 27;
				scanButton.Padding = new Thickness(10);
				scanButton.HorizontalOptions = LayoutOptions.Center;
				scanButton.VerticalOptions = LayoutOptions.Center;
				layoutCapture.Children.Add(scanButton);

				var tapToUseCameraLabel = new Label
				{
					Text = Translate("SelectSenor_Label_TapToUseCamera"),
					FontFamily = "OpenSans-SemiBold",
					HorizontalTextAlignment = TextAlignment.Center
				};
				layoutCapture.Children.Add(tapToUseCameraLabel);
				pageContent.Children.Add(layoutCapture);

				var dividerLabel = new Label
				{
					Text = Translate("SelectSensor_Divider"),
					Margin = new Thickness(0, 0, 0, 15),
					Style = (Style)FindResource("Label_Heading"),
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalOptions = LayoutOptions.Start
				};
				pageContent.Children.Add(dividerLabel);

				serialNumberEntry.SetValue(Entry.PlaceholderProperty, Translate("SelectSensor_Entry_Placeholder"));
				serialNumberEntry.SetValue(View.MarginProperty, new Thickness(10, 0));
				// The keyboard is created with the CapitalizeCharacter flag, so each typed
				// character is capitalised.
				serialNumberEntry.SetValue(InputView.KeyboardProperty, Keyboard.Create(KeyboardFlags.CapitalizeCharacter));
				var entryLabel = new Label
				{
					Text = Translate("SelectSensor_Entry_Label"),
					Style = (Style)FindResource("Label_Form_Element")
				};
				serialNumberEntry.Label = entryLabel;
				pageContent.Children.Add(serialNumberEntry);

				// EndAndExpand takes the leftover vertical space in the content stack and pushes
				// the button row to the bottom of the page.
				var buttonsLayout = new StackLayout
				{
					Style = (Style)FindResource("Layout_Buttons"),
					VerticalOptions = LayoutOptions.EndAndExpand
				};

				var setSerialNumberButton = new Button
				{
					Text = Translate("SelectSenor_Button")
				};
				setSerialNumberButton.SetBinding(Button.CommandProperty, new Binding("SetSerialNumberCommand"));
				// The binding's source is the entry itself, so the command receives the entry's
				// current Text when the button is pressed. That text can be null or empty if
				// nothing has been typed.
				setSerialNumberButton.SetBinding(Button.CommandParameterProperty, new Binding("Text", source: serialNumberEntry));
				setSerialNumberButton.Style = (Style)FindResource("Button_Primary");
				setSerialNumberButton.Margin = new Thickness(10, 0);
				buttonsLayout.Children.Add(setSerialNumberButton);

				pageContent.Children.Add(buttonsLayout);
				pageContainer.Children.Add(pageContent);
				scrollView.Content = pageContainer;
				// The scroll view is the template's root and carries the name scope set up above.
				return scrollView;
			}

			/// <summary>
			/// Each parent value is checked in order. The first ResourceDictionary holding the key
			/// wins, otherwise the first VisualElement whose own Resources hold it. After that the
			/// application resources are tried. A key found nowhere throws KeyNotFoundException, so
			/// a renamed style or colour makes template loading fail.
			/// </summary>
			private object FindResource(string key)
			{
				if (parentValues != null)
				{
					foreach (var parent in parentValues)
					{
						if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var value))
						{
							return value;
						}
						if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out value))
						{
							return value;
						}
					}
				}
				var applicationResources = Application.Current?.Resources;
				if (applicationResources != null && applicationResources.TryGetValue(key, out var applicationValue))
				{
					return applicationValue;
				}
				throw new KeyNotFoundException($"StaticResource not found for key {key}");
			}

			private static string Translate(string key)
			{
				// The extension is called directly with a null service provider, so the result
				// depends on the key alone.
				return ((IMarkupExtension<string>)new TranslateExtension { Key = key }).ProvideValue(null);
			}
		}
	}
}
