/*
 * Builds, in code, the view tree for a page step that shows a heading, body text, a centred image,
 * a bottom warning, an optional progress section and one primary button. Every control gets its
 * data through bindings by property name, so the object set as the binding context supplies
 * Heading, Body, ImageSource, BottomWarning, ShowProgress, Status, Progress, PrimaryButtonText,
 * Command and CommandParameter. Styles are looked up by key in the application's resources, and a
 * key that cannot be found leaves the control unstyled rather than failing.
 */
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Values {

    public partial class Templates : ResourceDictionary {

        private sealed partial class PageTemplate {

            /// <summary>
            /// The order of the Children.Add calls sets the vertical order on screen, from the
            /// heading at the top down to the button at the bottom.
            /// </summary>
            internal object LoadDataTemplate() {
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
                bodyLabel.SetBinding(Label.FormattedTextProperty, "Body");
                pageContent.Children.Add(bodyLabel);

                // The container takes the spare vertical space and centres the image inside it,
                // with 15 units of space above and 37 below.
                var imageContainer = new ContentView();
                imageContainer.VerticalOptions = LayoutOptions.FillAndExpand;
                imageContainer.Margin = new Thickness(0, 15, 0, 37);
                var image = new Image();
                image.SetBinding(Image.SourceProperty, "ImageSource");
                image.VerticalOptions = LayoutOptions.Center;
                image.HorizontalOptions = LayoutOptions.Center;
                imageContainer.Content = image;
                pageContent.Children.Add(imageContainer);

                var bottomWarning = new Label();
                bottomWarning.SetBinding(Label.FormattedTextProperty, "BottomWarning");
                pageContent.Children.Add(bottomWarning);

                var progressLayout = new StackLayout();
                progressLayout.Style = FindStyle("StackLayout_Progress");
                // The status label and progress bar are hidden together whenever ShowProgress is
                // false.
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

                var buttonsLayout = new StackLayout();
                buttonsLayout.Style = FindStyle("Layout_Buttons");

                var primaryButton = new Button();
                primaryButton.SetBinding(Button.TextProperty, "PrimaryButtonText");
                // The button follows the bound command's CanExecute, so it is disabled while the
                // command disallows execution.
                primaryButton.SetBinding(Button.CommandProperty, "Command");
                primaryButton.SetBinding(Button.CommandParameterProperty, "CommandParameter");
                primaryButton.Style = FindStyle("Button_Primary");
                buttonsLayout.Children.Add(primaryButton);
                pageContent.Children.Add(buttonsLayout);

                pageContainer.Children.Add(pageContent);
                scrollView.Content = pageContainer;
                return scrollView;
            }

            private static Style FindStyle(string key) {
                // Application.Current is null when no application exists, and in that case the
                // lookup returns null.
                var resources = Application.Current?.Resources;
                if (resources != null && resources.TryGetValue(key, out var value))
                    return value as Style;
                return null;
            }
        }
    }
}
