/*
 * Builds the visual tree for a page with a heading, body text, a centered image, a search field
 * and a primary button, all bound by property name to whatever binding context the tree receives.
 * LoadDataTemplate creates each element, applies styles looked up through FindResource, and nests
 * them from the inside out, returning a scroll view as the root. FindResource searches the
 * parentValues collection in order, then the current application's resources, and throws when no
 * source has the key. A name scope attached to the root lets the search view be looked up as
 * "_searchView".
 */
#pragma warning disable CS1591
namespace Pelvario.DeviceInstaller.UI.Values {
    public partial class Templates : global::Xamarin.Forms.ResourceDictionary {

        private sealed partial class ImageWithEntryStepTemplate {

            /// <summary>
            /// Each call builds new element instances and caches nothing. The bindings name no
            /// source, so they resolve against the BindingContext the root scroll view passes down
            /// to its children.
            /// </summary>
            internal object LoadDataTemplate() {
                global::Xamarin.Forms.ScrollView scrollView = new global::Xamarin.Forms.ScrollView();
                global::Xamarin.Forms.Internals.NameScope nameScope = new global::Xamarin.Forms.Internals.NameScope();
                // Attaching the scope to the root ties names registered in it, such as
                // "_searchView", to this tree alone.
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(scrollView, nameScope);

                global::Xamarin.Forms.StackLayout pageContainer = new global::Xamarin.Forms.StackLayout {
                    // A missing style key makes FindResource throw, which aborts the whole load
                    // instead of leaving one element unstyled.
                    Style = (global::Xamarin.Forms.Style)this.FindResource("StackLayout_PageContainer"),
                    VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand,
                };

                global::Xamarin.Forms.StackLayout pageContent = new global::Xamarin.Forms.StackLayout {
                    Style = (global::Xamarin.Forms.Style)this.FindResource("StackLayout_PageContent"),
                    VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand,
                };

                global::Xamarin.Forms.Label headingLabel = new global::Xamarin.Forms.Label {
                    Style = (global::Xamarin.Forms.Style)this.FindResource("Label_Heading"),
                };
                headingLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Heading"));
                pageContent.Children.Add(headingLabel);

                global::Xamarin.Forms.Label bodyLabel = new global::Xamarin.Forms.Label();
                // Body is bound to FormattedText rather than Text, so the source property supplies
                // formatted text instead of a plain string.
                bodyLabel.SetBinding(global::Xamarin.Forms.Label.FormattedTextProperty, new global::Xamarin.Forms.Binding("Body"));
                pageContent.Children.Add(bodyLabel);

                global::Xamarin.Forms.ContentView contentView = new global::Xamarin.Forms.ContentView {
                    VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                };
                // The image is centered on both axes inside a wrapper that is itself vertically
                // centered in the content stack.
                global::Xamarin.Forms.Image image = new global::Xamarin.Forms.Image {
                    VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                    HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                };
                image.SetBinding(global::Xamarin.Forms.Image.SourceProperty, new global::Xamarin.Forms.Binding("ImageSource"));
                contentView.Content = image;
                pageContent.Children.Add(contentView);

                // EndAndExpand gives this area the leftover vertical space and pins its children
                // to the bottom of the page content.
                global::Xamarin.Forms.StackLayout buttonsLayout = new global::Xamarin.Forms.StackLayout {
                    Style = (global::Xamarin.Forms.Style)this.FindResource("Layout_Buttons"),
                    VerticalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand,
                };

                global::Xamarin.Forms.StackLayout searchLayout = new global::Xamarin.Forms.StackLayout {
                    IsVisible = true,
                };

                global::Pelvario.DeviceInstaller.UI.Views.SearchView searchView = new global::Pelvario.DeviceInstaller.UI.Views.SearchView();
                ((global::Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("_searchView", searchView);
                // The id is set only when the view has none, so any StyleId already present is
                // kept.
                if (searchView.StyleId == null)
                    searchView.StyleId = "_searchView";
                searchView.SetBinding(global::Pelvario.DeviceInstaller.UI.Views.SearchView.TextProperty, new global::Xamarin.Forms.Binding("SearchQuery"));
                searchView.SetBinding(global::Pelvario.DeviceInstaller.UI.Views.SearchView.PlaceholderProperty, new global::Xamarin.Forms.Binding("SearchPlaceholder"));
                // Return and Clear both bind to Refresh, so submitting the query and clearing it
                // run the same command.
                searchView.SetBinding(global::Pelvario.DeviceInstaller.UI.Views.SearchView.ReturnCommandProperty, new global::Xamarin.Forms.Binding("Refresh"));
                searchView.SetBinding(global::Pelvario.DeviceInstaller.UI.Views.SearchView.ClearCommandProperty, new global::Xamarin.Forms.Binding("Refresh"));
                // The converter turns the string "searchbarcode" into an image source at load
                // time; it is a fixed value, not a binding.
                searchView.SetValue(global::Pelvario.DeviceInstaller.UI.Views.SearchView.RightIconImageSourceProperty, new global::Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("searchbarcode"));
                searchView.SetBinding(global::Pelvario.DeviceInstaller.UI.Views.SearchView.RightIconCommandProperty, new global::Xamarin.Forms.Binding("ScannerIconTappedCommand"));
                searchView.SetValue(global::Xamarin.Forms.Grid.ColumnSpanProperty, 2);
                searchView.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Transparent);
                // The keyboard is created with CapitalizeCharacter, so the on-screen keyboard
                // capitalizes each typed character.
                searchView.SetValue(global::Pelvario.DeviceInstaller.UI.Views.SearchView.KeyboardProperty, global::Xamarin.Forms.Keyboard.Create(global::Xamarin.Forms.KeyboardFlags.CapitalizeCharacter));
                searchLayout.Children.Add(searchView);
                buttonsLayout.Children.Add(searchLayout);

                global::Xamarin.Forms.Button button = new global::Xamarin.Forms.Button {
                    Style = (global::Xamarin.Forms.Style)this.FindResource("Button_Primary"),
                };
                button.SetBinding(global::Xamarin.Forms.Button.TextProperty, new global::Xamarin.Forms.Binding("PrimaryButtonText"));
                button.SetBinding(global::Xamarin.Forms.Button.CommandProperty, new global::Xamarin.Forms.Binding("Command"));
                // The button passes the context's CommandParameter value to Command when pressed.
                button.SetBinding(global::Xamarin.Forms.Button.CommandParameterProperty, new global::Xamarin.Forms.Binding("CommandParameter"));
                buttonsLayout.Children.Add(button);

                // The button area is added after the image, so it sits last in the page content
                // stack.
                pageContent.Children.Add(buttonsLayout);
                pageContainer.Children.Add(pageContent);
                scrollView.Content = pageContainer;
                return scrollView;
            }

            /// <summary>
            /// Each parent is checked in collection order, and the first match wins. For a key
            /// present both in a parent dictionary and in Application.Current.Resources, the
            /// parent's value is returned.
            /// </summary>
            private object FindResource(string key) {
                if (this.parentValues != null) {
                    foreach (object parent in this.parentValues) {
                        if (parent is global::Xamarin.Forms.ResourceDictionary dictionary) {
                            if (dictionary.TryGetValue(key, out object dictionaryValue))
                                return dictionaryValue;
                        }
                        else if (parent is global::Xamarin.Forms.VisualElement element) {
                            // For a visual element, only its own Resources dictionary is checked,
                            // and only when it is not null.
                            if (element.Resources != null && element.Resources.TryGetValue(key, out object elementValue))
                                return elementValue;
                        }
                    }
                }
                // The application is the last place searched, and it is skipped when
                // Application.Current or its Resources is null.
                global::Xamarin.Forms.Application application = global::Xamarin.Forms.Application.Current;
                if (application != null && application.Resources != null && application.Resources.TryGetValue(key, out object applicationValue))
                    return applicationValue;
                // Reaching this point means no source had the key. The thrown exception carries an
                // empty line-info object, so it points to no position.
                throw new global::Xamarin.Forms.Xaml.XamlParseException($"StaticResource not found for key {key}", new global::Xamarin.Forms.Xaml.XmlLineInfo());
            }
        }
    }
}
#pragma warning restore CS1591
