/*
 * Builds in code the view for a step where the user names a sensor location: a scrolling page with
 * a heading, a text entry, save and skip buttons, and a progress area. Texts come from translation
 * keys and looks from dynamic resource styles. Controls bind to LabelText, SaveCommand,
 * SkipCommand, ShowProgress, Status and Progress on the binding context. LoadDataTemplate
 * assembles the tree inside out and returns the root ScrollView.
 */
using Pelvario.DeviceInstaller.UI.Behaviors;
using Pelvario.DeviceInstaller.UI.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Pelvario.DeviceInstaller.UI.Values {
    
    
    	/// <summary>
    /// Templates
    /// </summary>
	public partial class Templates : ResourceDictionary {
		
		private sealed partial class SetLabelStepTemplate {

			/// <summary>
			/// Each call builds a new tree with its own name scope, set on the root so the named
			/// children can be looked up from it.
			/// </summary>
			internal object LoadDataTemplate() {
				var scrollView = new ScrollView();
				var container = new StackLayout();
				var content = new StackLayout();

				INameScope nameScope = new NameScope();
				NameScope.SetNameScope(scrollView, nameScope);
				nameScope.RegisterName("Container", container);
				// StyleId is only filled when still unset, so it then matches the registered name.
				if (container.StyleId == null) {
					container.StyleId = "Container";
				}

				container.SetDynamicResource(VisualElement.StyleProperty, "StackLayout_PageContainer");

				content.SetDynamicResource(VisualElement.StyleProperty, "StackLayout_PageContent");

				var heading = new Label();
				heading.Text = Translate("SetSensorLocation_Heading");
				heading.Margin = new Thickness(0d, 0d, 0d, 10d);
				heading.SetDynamicResource(VisualElement.StyleProperty, "Label_Heading");
				content.Children.Add(heading);

				var locationEntry = new Entry();
				nameScope.RegisterName("LocationEntry", locationEntry);
				if (locationEntry.StyleId == null) {
					locationEntry.StyleId = "LocationEntry";
				}
				// The entry writes the typed text into LabelText, which the save button later
				// passes on.
				locationEntry.SetBinding(Entry.TextProperty, "LabelText");
				locationEntry.Placeholder = Translate("SetSensorLocation_Entry_Placeholder");
				var maxLengthBehavior = new MaxCharLengthBehavior();
				// The behavior limits the entry to 256 characters.
				maxLengthBehavior.SetValue(MaxCharLengthBehavior.MaxLengthProperty, 256);
				locationEntry.Behaviors.Add(maxLengthBehavior);
				content.Children.Add(locationEntry);

				var saveButton = new Button();
				saveButton.Text = Translate("SetSensorLocation_Button_Save");
				// EndAndExpand lets the save button take the leftover height, pushing it and the
				// controls after it toward the bottom.
				saveButton.VerticalOptions = LayoutOptions.EndAndExpand;
				saveButton.SetBinding(Button.CommandProperty, "SaveCommand");
				saveButton.SetBinding(Button.CommandParameterProperty, "LabelText");
				saveButton.SetDynamicResource(VisualElement.StyleProperty, "Button_Primary");
				content.Children.Add(saveButton);

				var skipButton = new Button();
				skipButton.Text = Translate("SetSensorLocation_Button_Skip");
				skipButton.VerticalOptions = LayoutOptions.End;
				skipButton.SetBinding(Button.CommandProperty, "SkipCommand");
				skipButton.SetDynamicResource(VisualElement.StyleProperty, "Button_Primary");
				content.Children.Add(skipButton);

				var progressLayout = new StackLayout();
				progressLayout.SetDynamicResource(VisualElement.StyleProperty, "StackLayout_Progress");
				// The status text and bar stay hidden unless ShowProgress is true.
				progressLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowProgress");

				var statusLabel = new Label();
				statusLabel.SetBinding(Label.TextProperty, "Status");
				statusLabel.SetDynamicResource(VisualElement.StyleProperty, "Label_Progress");
				progressLayout.Children.Add(statusLabel);

				var progressBar = new ProgressBar();
				progressBar.SetBinding(ProgressBar.ProgressProperty, "Progress");
				progressBar.SetDynamicResource(VisualElement.StyleProperty, "ProgressBar_Progress");
				progressLayout.Children.Add(progressBar);

				content.Children.Add(progressLayout);
				container.Children.Add(content);
				scrollView.Content = container;
				return scrollView;
			}

			private static string Translate(string key) {
				// Each text is looked up once, when the tree is built, with no service provider.
				return new TranslateExtension { Key = key }.ProvideValue(null);
			}
		}
	}
}
