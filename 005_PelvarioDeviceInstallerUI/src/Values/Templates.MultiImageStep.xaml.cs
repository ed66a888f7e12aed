/*
 * Builds, in code, a step page with a heading, body text, two stacked images, a progress section
 * that can be hidden, and one primary button. Each view is bound by property name to the binding
 * context the page receives. LoadDataTemplate creates the views and gets named styles through
 * FindStyle, which searches parentValues in order, then the application's resources. Every style
 * key used must exist in one of those places before loading, or loading throws.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Values
{
	public partial class Templates : ResourceDictionary
	{
		private sealed partial class StepPageTemplate
		{
			/// <summary>
			/// The result is a ScrollView wrapping the whole tree, so tall content scrolls instead
			/// of being clipped.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var scrollView = new ScrollView();

				var pageContainer = new StackLayout();
				pageContainer.Style = FindStyle("StackLayout_PageContainer");

				var pageContent = new StackLayout();
				pageContent.Style = FindStyle("StackLayout_PageContent");

				var headingLabel = new Label();
				headingLabel.SetBinding(Label.TextProperty, "Heading");
				headingLabel.Style = FindStyle("Label_Heading");
				pageContent.Children.Add(headingLabel);

				var bodyLabel = new Label();
				// Binds FormattedText rather than Text, so Body is expected to supply formatted
				// content.
				bodyLabel.SetBinding(Label.FormattedTextProperty, "Body");
				pageContent.Children.Add(bodyLabel);

				var imageLayout = new StackLayout();
				// FillAndExpand lets the image area take the spare height. The margin puts 25
				// above and below it, and the spacing puts 20 between the images.
				imageLayout.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
				imageLayout.SetValue(StackLayout.OrientationProperty, StackOrientation.Vertical);
				imageLayout.SetValue(View.MarginProperty, new Thickness(0d, 25d));
				imageLayout.SetValue(StackLayout.SpacingProperty, 20d);

				var firstImage = new Image();
				firstImage.SetBinding(Image.SourceProperty, "FirstImageSource");
				firstImage.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
				// Both images request a width of 180 and are centered, so they line up in one
				// column.
				firstImage.SetValue(VisualElement.WidthRequestProperty, 180d);
				firstImage.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
				imageLayout.Children.Add(firstImage);

				var secondImage = new Image();
				secondImage.SetBinding(Image.SourceProperty, "SecondImageSource");
				secondImage.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
				secondImage.SetValue(VisualElement.WidthRequestProperty, 180d);
				secondImage.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
				imageLayout.Children.Add(secondImage);

				pageContent.Children.Add(imageLayout);

				var progressLayout = new StackLayout();
				progressLayout.Style = FindStyle("StackLayout_Progress");
				// ShowProgress hides or shows the status label and bar together.
				progressLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowProgress");

				var statusLabel = new Label();
				statusLabel.SetBinding(Label.TextProperty, "Status");
				statusLabel.Style = FindStyle("Label_Progress");
				progressLayout.Children.Add(statusLabel);

				var progressBar = new ProgressBar();
				progressBar.SetBinding(ProgressBar.ProgressProperty, "Progress");
				progressBar.Style = FindStyle("ProgressBar_Progress");
				progressLayout.Children.Add(progressBar);

				pageContent.Children.Add(progressLayout);

				var buttonLayout = new StackLayout();
				buttonLayout.Style = FindStyle("Layout_Buttons");

				var primaryButton = new Button();
				primaryButton.SetBinding(Button.TextProperty, "PrimaryButtonText");
				// The command and its parameter both come from the binding context, so the button
				// has no handler of its own.
				primaryButton.SetBinding(Button.CommandProperty, "Command");
				primaryButton.SetBinding(Button.CommandParameterProperty, "CommandParameter");
				primaryButton.Style = FindStyle("Button_Primary");
				buttonLayout.Children.Add(primaryButton);

				pageContent.Children.Add(buttonLayout);
				pageContainer.Children.Add(pageContent);
				scrollView.Content = pageContainer;
				return scrollView;
			}

			private Style FindStyle(string key)
			{
				// Earlier entries in parentValues win over later ones and over application
				// resources with the same key.
				foreach (var parent in parentValues)
				{
					ResourceDictionary resources = null;
					if (parent is ResourceDictionary dictionary)
						resources = dictionary;
					else if (parent is VisualElement element)
						resources = element.Resources;

					if (resources != null && resources.TryGetValue(key, out var value))
						return (Style)value;
				}

				if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
					return (Style)appValue;

				throw new KeyNotFoundException($"StaticResource not found for key {key}");
			}
		}
	}
}
