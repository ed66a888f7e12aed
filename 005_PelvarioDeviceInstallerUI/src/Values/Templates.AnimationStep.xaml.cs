/*
 * Builds the visual tree for one animated installer step in code: a heading, formatted body and
 * warning text, a looping Lottie animation, an optional note, a progress area and two buttons,
 * stacked inside a scrollable page container. Every shown value comes from a binding, by property
 * name, against the step's binding context, so the same tree serves any object that exposes those
 * names. Styles are looked up by key in the application's resources through GetStyle when the tree
 * is built.
 */
using Lottie.Forms;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Values {

	public partial class Templates : global::Xamarin.Forms.ResourceDictionary {

		private sealed partial class AnimationStepTemplate {

			/// <summary>
			/// Children are added in display order, so reordering the Add calls reorders the page.
			/// </summary>
			internal object LoadDataTemplate() {
				var content = new StackLayout { Style = GetStyle("StackLayout_PageContent") };

				var heading = new Label { Style = GetStyle("Label_Heading") };
				heading.SetBinding(Label.TextProperty, "Heading");
				heading.SetBinding(VisualElement.IsVisibleProperty, "ShowHeading");
				content.Children.Add(heading);

				var body = new Label();
				body.SetBinding(Label.FormattedTextProperty, "Body");
				content.Children.Add(body);

				var warning = new Label {
					LineBreakMode = LineBreakMode.WordWrap,
					Margin = new Thickness(0, 10, -10, 0)
				};
				warning.SetBinding(Label.FormattedTextProperty, "Warning");
				content.Children.Add(warning);

				// A HeightRequest of 1 keeps the animation from asking for its own natural height,
				// so the host's FillAndExpand decides how much vertical space it gets. Reverse
				// repeat plays the animation forward, then backward.
				var animation = new AnimationView {
					RepeatMode = RepeatMode.Reverse,
					AutoPlay = true,
					IsEnabled = true,
					IsVisible = true,
					HeightRequest = 1,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				animation.SetBinding(AnimationView.AnimationProperty, "AnimationSource");
				animation.SetBinding(AnimationView.IsAnimatingProperty, "IsAnimating");

				var animationHost = new ContentView {
					VerticalOptions = LayoutOptions.FillAndExpand,
					Padding = new Thickness(0, 15, 0, 37),
					Content = animation
				};
				content.Children.Add(animationHost);

				var note = new Label { Margin = new Thickness(0, 0, 0, 10) };
				note.SetBinding(Label.TextProperty, "Note");
				note.SetBinding(VisualElement.IsVisibleProperty, "ShowNote");
				var noteLayout = new StackLayout();
				noteLayout.Children.Add(note);
				content.Children.Add(noteLayout);

				var bottomWarning = new Label { VerticalOptions = LayoutOptions.End };
				bottomWarning.SetBinding(Label.FormattedTextProperty, "BottomWarning");
				content.Children.Add(bottomWarning);

				// The status label and the progress bar are shown or hidden together, because
				// ShowProgress is bound on the stack that holds both.
				var progressLayout = new StackLayout { Style = GetStyle("StackLayout_Progress") };
				progressLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowProgress");

				var status = new Label { Style = GetStyle("Label_Progress") };
				status.SetBinding(Label.TextProperty, "Status");
				progressLayout.Children.Add(status);

				var progressBar = new ProgressBar { Style = GetStyle("ProgressBar_Progress") };
				progressBar.SetBinding(ProgressBar.ProgressProperty, "Progress");
				progressLayout.Children.Add(progressBar);
				content.Children.Add(progressLayout);

				var buttons = new StackLayout { Style = GetStyle("Layout_Buttons") };

				var secondaryButton = new Button { Style = GetStyle("Button_Primary") };
				secondaryButton.SetBinding(Button.TextProperty, "SecondaryButtonText");
				// Uses the same Command and CommandParameter names as the primary button, so both
				// buttons invoke one bound command with the same parameter.
				secondaryButton.SetBinding(Button.CommandProperty, "Command");
				secondaryButton.SetBinding(Button.CommandParameterProperty, "CommandParameter");
				secondaryButton.SetBinding(VisualElement.IsEnabledProperty, "SecondayButtonEnabled");
				secondaryButton.SetBinding(VisualElement.IsVisibleProperty, "SecondaryButtonEnabled");
				buttons.Children.Add(secondaryButton);

				var primaryButton = new Button { Style = GetStyle("Button_Primary") };
				primaryButton.SetBinding(Button.TextProperty, "PrimaryButtonText");
				primaryButton.SetBinding(Button.CommandProperty, "Command");
				primaryButton.SetBinding(Button.CommandParameterProperty, "CommandParameter");
				primaryButton.SetBinding(VisualElement.IsEnabledProperty, "PrimaryButtonEnabled");
				buttons.Children.Add(primaryButton);
				content.Children.Add(buttons);

				var container = new StackLayout { Style = GetStyle("StackLayout_PageContainer") };
				container.Children.Add(content);

				// The ScrollView lets tall content scroll instead of being clipped.
				return new ScrollView { Content = container };
			}

			/// <summary>
			/// Returns null when no application is current, the key is absent or the resource is
			/// not a Style; a null Style leaves the control with its default look.
			/// </summary>
			private static Style GetStyle(string key) {
				var resources = Application.Current?.Resources;
				if (resources != null && resources.TryGetValue(key, out var value))
					return value as Style;
				return null;
			}
		}
	}
}
