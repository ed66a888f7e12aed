/*
 * Builds the visual tree for a sensor-readings step in code rather than markup. LoadDataTemplate
 * nests a heading, a body, a framed list of readings, a progress section and one button inside a
 * scroll view. Styles and the item template are fetched by key through FindResource, which looks
 * in parentValues first and then in the application's resources. Every binding is a bare path, so
 * it resolves against whatever BindingContext the returned root ends up with.
 */
using System;
using Pelvario.DeviceInstaller.UI.Views;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Values
{
    public partial class Templates : global::Xamarin.Forms.ResourceDictionary
    {
        private sealed partial class SensorReadingsStepTemplate
        {
            /// <summary>
            /// Each call builds a new tree. Every style lookup throws when its key is absent, so
            /// one missing resource makes the whole load fail.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var scrollView = new ScrollView();

                var pageContainer = new StackLayout
                {
                    Style = (Style)FindResource("StackLayout_PageContainer")
                };

                var pageContent = new StackLayout
                {
                    Style = (Style)FindResource("StackLayout_PageContent")
                };

                var heading = new Label();
                heading.SetBinding(Label.TextProperty, "Heading");
                heading.Style = (Style)FindResource("Label_Heading");
                pageContent.Children.Add(heading);

                var body = new Label();
                // This binds FormattedText rather than Text, unlike the heading, so Body can carry
                // mixed styling within one label.
                body.SetBinding(Label.FormattedTextProperty, "Body");
                pageContent.Children.Add(body);

                // The grey background is fixed here instead of coming from a style. FillAndExpand
                // lets the frame take up the vertical space the other rows leave.
                var readingsFrame = new Frame
                {
                    Padding = new Thickness(15),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.FromHex("#ECECEC"),
                    Margin = new Thickness(0, 15),
                    HasShadow = false
                };

                var readings = new RepeaterView
                {
                    Style = (Style)FindResource("LineItems_StackLayout")
                };
                readings.SetBinding(RepeaterView.ItemsSourceProperty, "SensorReadings");
                // Each entry in SensorReadings is drawn with this shared template.
                readings.ItemTemplate = (DataTemplate)FindResource("DataTemplate_SensorReading");
                readingsFrame.Content = readings;
                pageContent.Children.Add(readingsFrame);

                var progressLayout = new StackLayout
                {
                    Style = (Style)FindResource("StackLayout_Progress")
                };
                // One flag shows or hides the status label and the bar together.
                progressLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowProgress");

                var status = new Label();
                status.SetBinding(Label.TextProperty, "Status");
                status.Style = (Style)FindResource("Label_Progress");
                progressLayout.Children.Add(status);

                var progressBar = new ProgressBar();
                // Xamarin.Forms progress runs from 0 to 1, so a value of 0.5 fills half the bar.
                progressBar.SetBinding(ProgressBar.ProgressProperty, "Progress");
                progressBar.Style = (Style)FindResource("ProgressBar_Progress");
                progressLayout.Children.Add(progressBar);
                pageContent.Children.Add(progressLayout);

                var buttonsLayout = new StackLayout
                {
                    Style = (Style)FindResource("Layout_Buttons")
                };

                var primaryButton = new Button();
                primaryButton.SetBinding(Button.TextProperty, "PrimaryButtonText");
                // Because the button is bound to a command, its enabled state follows that
                // command's CanExecute.
                primaryButton.SetBinding(Button.CommandProperty, "Command");
                primaryButton.SetBinding(Button.CommandParameterProperty, "CommandParameter");
                primaryButton.Style = (Style)FindResource("Button_Primary");
                buttonsLayout.Children.Add(primaryButton);
                pageContent.Children.Add(buttonsLayout);

                pageContainer.Children.Add(pageContent);
                scrollView.Content = pageContainer;
                return scrollView;
            }

            /// <summary>
            /// The first match wins. For each parent in order, a dictionary parent is checked
            /// directly and a visual element is checked through its own Resources, before the
            /// application is tried.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var value))
                            return value;
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var elementValue))
                            return elementValue;
                    }
                }

                // The null-conditional covers the case where no Application exists. The lookup
                // then falls through to the exception.
                var application = Application.Current;
                if (application?.Resources != null && application.Resources.TryGetValue(key, out var applicationValue))
                    return applicationValue;

                throw new InvalidOperationException("StaticResource not found for key " + key);
            }
        }
    }
}
