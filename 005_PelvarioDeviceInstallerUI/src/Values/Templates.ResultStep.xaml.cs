/*
 * Builds the visual tree for a result step: a heading, a formatted body, a shaded frame holding
 * the result text, a progress group, and one primary button. Every visible value comes from a
 * binding, so the tree shows data only once a BindingContext with those property names reaches the
 * returned ScrollView. Named styles are resolved by FindStyle while the tree is built. FindStyle
 * searches the parentValues sequence first and then the application's resources, so those
 * resources must exist before LoadDataTemplate is called.
 */
using System.Collections.Generic;
using Xamarin.Forms;


namespace Pelvario.DeviceInstaller.UI.Values {
    
    
    public partial class Templates : Xamarin.Forms.ResourceDictionary {
        private sealed partial class ResultStepTemplate {
            /// <summary>
            /// Each call creates a new, unshared set of controls and returns the ScrollView root
            /// typed as object.
            /// </summary>
            internal object LoadDataTemplate() {
                global::Xamarin.Forms.Label Label_Heading = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.Label Label_Body = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.Label Label_Result = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.Frame Frame_Result = new global::Xamarin.Forms.Frame();
                global::Xamarin.Forms.Label Label_Progress = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.ProgressBar ProgressBar_Progress = new global::Xamarin.Forms.ProgressBar();
                global::Xamarin.Forms.StackLayout StackLayout_Progress = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.Button Button_Primary = new global::Xamarin.Forms.Button();
                global::Xamarin.Forms.StackLayout Layout_Buttons = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.StackLayout StackLayout_PageContent = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.StackLayout StackLayout_PageContainer = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.ScrollView ScrollView = new global::Xamarin.Forms.ScrollView();

                // If any style key cannot be found, FindStyle throws and the whole build fails, so
                // no partially built tree is ever returned.
                StackLayout_PageContainer.Style = FindStyle("StackLayout_PageContainer");
                StackLayout_PageContent.Style = FindStyle("StackLayout_PageContent");

                Label_Heading.SetBinding(Xamarin.Forms.Label.TextProperty, "Heading");
                Label_Heading.Style = FindStyle("Label_Heading");
                StackLayout_PageContent.Children.Add(Label_Heading);

                // Body binds FormattedText rather than Text, so the source should supply a
                // FormattedString. It has no named style.
                Label_Body.SetBinding(Xamarin.Forms.Label.FormattedTextProperty, "Body");
                StackLayout_PageContent.Children.Add(Label_Body);

                // The frame has a fixed 15-unit inner padding and an outer margin of 15 above and
                // 37 below, with none at the sides.
                Frame_Result.Padding = new Xamarin.Forms.Thickness(15D);
                // FillAndExpand lets the result frame take any spare vertical space in the page
                // content.
                Frame_Result.VerticalOptions = (global::Xamarin.Forms.LayoutOptions.FillAndExpand);
                Frame_Result.BackgroundColor = (global::Xamarin.Forms.Color.FromRgba(236, 236, 236, 255));
                Frame_Result.Margin = new Xamarin.Forms.Thickness(0, 15D, 0, 37D);
                Frame_Result.HasShadow = false;
                Label_Result.SetBinding(Xamarin.Forms.Label.TextProperty, "Result");
                Label_Result.Style = FindStyle("Label_Result");
                // Assigning ContentProperty through SetValue gives the same result as setting
                // Content, and it makes the result label the frame's only child.
                Frame_Result.SetValue(Xamarin.Forms.ContentView.ContentProperty, Label_Result);
                StackLayout_PageContent.Children.Add(Frame_Result);

                StackLayout_Progress.Style = FindStyle("StackLayout_Progress");
                // The binding sits on the container, so ShowProgress hides or shows the status
                // label and the bar together.
                StackLayout_Progress.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, "ShowProgress");
                Label_Progress.SetBinding(Xamarin.Forms.Label.TextProperty, "Status");
                Label_Progress.Style = FindStyle("Label_Progress");
                StackLayout_Progress.Children.Add(Label_Progress);
                // The bound Progress value is treated as a fraction from 0 to 1, so 0.5 shows a
                // half-filled bar.
                ProgressBar_Progress.SetBinding(Xamarin.Forms.ProgressBar.ProgressProperty, "Progress");
                ProgressBar_Progress.Style = FindStyle("ProgressBar_Progress");
                StackLayout_Progress.Children.Add(ProgressBar_Progress);
                StackLayout_PageContent.Children.Add(StackLayout_Progress);

                Layout_Buttons.Style = FindStyle("Layout_Buttons");
                Button_Primary.SetBinding(Xamarin.Forms.Button.TextProperty, "PrimaryButtonText");
                // With a Command bound, the button's enabled state follows that command's
                // CanExecute. CommandParameter is passed to the command on each tap.
                Button_Primary.SetBinding(Xamarin.Forms.Button.CommandProperty, "Command");
                Button_Primary.SetBinding(Xamarin.Forms.Button.CommandParameterProperty, "CommandParameter");
                Button_Primary.Style = FindStyle("Button_Primary");
                Layout_Buttons.Children.Add(Button_Primary);
                StackLayout_PageContent.Children.Add(Layout_Buttons);

                StackLayout_PageContainer.Children.Add(StackLayout_PageContent);
                // Wrapping the content in a ScrollView lets content taller than the screen scroll.
                ScrollView.Content = StackLayout_PageContainer;
                return ScrollView;
            }

            /// <summary>
            /// Each entry of parentValues is checked in order and the first match wins;
            /// Application.Current resources are only a fallback.
            /// </summary>
            private global::Xamarin.Forms.Style FindStyle(string key) {
                object value;
                if (parentValues != null) {
                    foreach (object parent in parentValues) {
                        // A match found under a key that is not a Style throws
                        // InvalidCastException here and does not fall through to later entries.
                        if (parent is global::Xamarin.Forms.ResourceDictionary dictionary && dictionary.TryGetValue(key, out value))
                            return (global::Xamarin.Forms.Style)value;
                        // Only that element's own Resources are searched, not those of its
                        // ancestors.
                        if (parent is global::Xamarin.Forms.VisualElement element && element.Resources.TryGetValue(key, out value))
                            return (global::Xamarin.Forms.Style)value;
                    }
                }
                // Application.Current can be null, for example before an application exists. The
                // lookup then skips straight to the exception.
                global::Xamarin.Forms.Application application = global::Xamarin.Forms.Application.Current;
                if (application != null && application.Resources.TryGetValue(key, out value))
                    return (global::Xamarin.Forms.Style)value;
                // The message names the missing key to help trace which style lookup failed.
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }
    }
}
