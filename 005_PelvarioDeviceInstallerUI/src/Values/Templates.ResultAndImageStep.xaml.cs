/*
 * Builds in code a scrollable page template whose controls are bound by property name to whatever
 * binding context the template is used with. CreatePageTemplate wraps the layout factory in a
 * DataTemplate, and each build of the layout stacks heading, body, result box, image area,
 * progress section and primary button in one vertical column. GetStyle resolves each style key,
 * first from this dictionary and then from the application resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelvario.DeviceInstaller.UI.Values
{
    /// <summary>
    ///     Code behind of <see cref="Templates" />.
    /// </summary>
    public partial class Templates : ResourceDictionary
    {
        /// <summary>
        ///     Creates the template of a scrollable page with heading, body, result, image, progress and a primary button.
        /// </summary>
        internal DataTemplate CreatePageTemplate()
        {
            // The factory delegate runs on each instantiation of the template, so every page gets
            // its own control tree.
            return new DataTemplate(CreatePageLayout);
        }

        private object CreatePageLayout()
        {
            var heading = new Label { Style = GetStyle("Label_Heading") };
            heading.SetBinding(Label.TextProperty, "Heading");

            var body = new Label();
            // Bound to FormattedText, so the Body property is expected to supply a formatted
            // string rather than plain text.
            body.SetBinding(Label.FormattedTextProperty, "Body");

            var result = new Label { Style = GetStyle("Label_Result") };
            result.SetBinding(Label.TextProperty, "Result");

            // The frame has no visibility binding, so the grey result box shows even when Result
            // is empty.
            var resultFrame = new Frame
            {
                Padding = new Thickness(15),
                BackgroundColor = Color.FromRgb(236, 236, 236),
                Margin = new Thickness(0, 15),
                HasShadow = false,
                Content = result
            };

            var image = new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            image.SetBinding(Image.SourceProperty, "ImageSource");

            // FillAndExpand lets this container take the leftover vertical space, keeping the
            // image centred between the result box and the progress section.
            var imageContainer = new ContentView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 37),
                Content = image
            };

            var status = new Label { Style = GetStyle("Label_Progress") };
            status.SetBinding(Label.TextProperty, "Status");

            var progressBar = new ProgressBar { Style = GetStyle("ProgressBar_Progress") };
            progressBar.SetBinding(ProgressBar.ProgressProperty, "Progress");

            var progressLayout = new StackLayout
            {
                Style = GetStyle("StackLayout_Progress"),
                Children = { status, progressBar }
            };
            // The whole progress section, status label and bar, is hidden or shown together
            // through ShowProgress.
            progressLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowProgress");

            var primaryButton = new Button { Style = GetStyle("Button_Primary") };
            primaryButton.SetBinding(Button.TextProperty, "PrimaryButtonText");
            primaryButton.SetBinding(Button.CommandProperty, "Command");
            primaryButton.SetBinding(Button.CommandParameterProperty, "CommandParameter");

            var buttons = new StackLayout
            {
                Style = GetStyle("Layout_Buttons"),
                Children = { primaryButton }
            };

            var content = new StackLayout
            {
                Style = GetStyle("StackLayout_PageContent"),
                Children = { heading, body, resultFrame, imageContainer, progressLayout, buttons }
            };

            var container = new StackLayout
            {
                Style = GetStyle("StackLayout_PageContainer"),
                Children = { content }
            };

            // The scroll view lets the content scroll when it is taller than the screen.
            return new ScrollView { Content = container };
        }

        private Style GetStyle(string key)
        {
            // Local keys win over application keys; a missing key or a non-Style value yields
            // null, leaving the control's default look.
            if (TryGetValue(key, out var value))
                return value as Style;

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;

            return null;
        }
    }
}
