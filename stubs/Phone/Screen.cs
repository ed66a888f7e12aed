// Stand-in for the phone's display and touch screen: the shown page, its popups, alerts, toasts and
// snackbars as lines of text, with what can be tapped, typed into or selected.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Lottie.Forms;
using Pelvario.DeviceInstaller.UI.Services.Implementations;
using Pelvario.DeviceInstaller.UI.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone.Stub
{
    /// <summary>
    /// Something on the screen the user can act on.
    /// </summary>
    public class Target
    {
        public string Kind;
        public string Text;
        public Action Tap;
        public InputView Input;
        public Picker Picker;
    }

    /// <summary>
    /// One look at the screen.
    /// </summary>
    public class ScreenShot
    {
        public List<string> Lines { get; } = new List<string>();
        public List<Target> Targets { get; } = new List<Target>();
        public List<View> Views { get; } = new List<View>();
        public string Text => string.Join(Environment.NewLine, Lines);
    }

    /// <summary>
    /// Reads the screen: the page on top (modal first, then the navigation, shell or tab it shows),
    /// the popups over it, the open alert and the notifications.
    /// </summary>
    public class Screen
    {
        private readonly List<AlertArguments> _alerts = new List<AlertArguments>();
        private readonly List<ActionSheetArguments> _actionSheets = new List<ActionSheetArguments>();
        private readonly List<Notification> _notifications = new List<Notification>();
        private Page _shown;

        public Screen()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => _alerts.Add(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => _actionSheets.Add(args));
            Notification.Shown += (sender, e) => { lock (_notifications) _notifications.Add((Notification)sender); };
            Notification.Dismissed += (sender, e) => { lock (_notifications) _notifications.Remove((Notification)sender); };
        }

        /// <summary>
        /// The page shown now, inside any navigation page, shell or tabs.
        /// </summary>
        public static Page ShownPage()
        {
            var page = Application.Current?.MainPage;
            if (page == null)
                return null;
            page = page.Navigation.ModalStack.LastOrDefault() ?? page;
            while (true)
            {
                var inner = page switch
                {
                    NavigationPage navigationPage => navigationPage.CurrentPage,
                    Shell shell => shell.CurrentPage,
                    FlyoutPage flyoutPage => flyoutPage.Detail,
                    IPageContainer<Page> container => container.CurrentPage,
                    _ => null,
                };
                if (inner == null || inner == page)
                    return page;
                page = inner;
            }
        }

        /// <summary>
        /// Tells the pages that one went away and another came, as the platform does when it shows
        /// a page. The main page and the shown one are platform-enabled, as their renderers make
        /// them: Forms holds a page's alerts back until then.
        /// </summary>
        public void UpdateShownPage()
        {
            var page = ShownPage();
            if (Application.Current?.MainPage is Page main)
                main.IsPlatformEnabled = true;
            if (page != null)
                page.IsPlatformEnabled = true;
            if (page == _shown)
                return;
            _shown?.SendDisappearing();
            _shown = page;
            _shown?.SendAppearing();
        }

        public ScreenShot Capture()
        {
            UpdateShownPage();
            var shot = new ScreenShot();
            var page = _shown;
            if (page != null)
            {
                shot.Lines.Add($"=== {page.Title} ===");
                foreach (var item in page.ToolbarItems)
                    AddTarget(shot, "toolbar", string.IsNullOrEmpty(item.Text) ? ImageName(item.IconImageSource) : item.Text, () => ((IMenuItemController)item).Activate());
                if (Application.Current.MainPage is Shell shell)
                    AddShellMenu(shot, shell);
                Add(shot, page, "");
            }

            foreach (var popup in PopupNavigation.Instance.PopupStack)
            {
                shot.Lines.Add("=== popup ===");
                Add(shot, popup, "  ");
            }

            _alerts.RemoveAll(a => a.Result.Task.IsCompleted);
            foreach (var alert in _alerts)
            {
                shot.Lines.Add($"=== alert: {alert.Title} ===");
                shot.Lines.Add("  " + alert.Message);
                if (alert.Accept != null)
                    AddTarget(shot, "button", alert.Accept, () => alert.SetResult(true), "  ");
                if (alert.Cancel != null)
                    AddTarget(shot, "button", alert.Cancel, () => alert.SetResult(false), "  ");
            }

            _actionSheets.RemoveAll(a => a.Result.Task.IsCompleted);
            foreach (var sheet in _actionSheets)
            {
                shot.Lines.Add($"=== choose: {sheet.Title} ===");
                foreach (var button in sheet.Buttons.Append(sheet.Destruction).Append(sheet.Cancel).Where(b => b != null))
                    AddTarget(shot, "button", button, () => sheet.SetResult(button), "  ");
            }

            lock (_notifications)
            {
                foreach (var notification in _notifications.ToList())
                {
                    if (notification is Snackbar snackbar)
                    {
                        shot.Lines.Add($"(snackbar) {snackbar.Message}");
                        if (!string.IsNullOrEmpty(snackbar.ActionString))
                            AddTarget(shot, "button", snackbar.ActionString, snackbar.TapAction, "  ");
                    }
                    else
                    {
                        // A toast is seen once, then fades.
                        shot.Lines.Add($"(toast) {notification.Message}");
                        _notifications.Remove(notification);
                    }
                }
            }

            return shot;
        }

        private static void AddShellMenu(ScreenShot shot, Shell shell)
        {
            foreach (var element in ((IElementController)shell).LogicalChildren)
            {
                // A menu entry is a ShellItem that is also a menu item.
                if (element is IMenuItemController menu && element is BaseShellItem menuItem)
                    AddTarget(shot, "menu", menuItem.Title, menu.Activate);
                else if (element is ShellItem item)
                    AddTarget(shot, "menu", item.Title, () => shell.CurrentItem = item);
            }
        }

        private static void AddTarget(ScreenShot shot, string kind, string text, Action tap, string indent = "")
        {
            shot.Targets.Add(new Target { Kind = kind, Text = text, Tap = tap });
            shot.Lines.Add($"{indent}[{kind}] {text}");
        }

        private void Add(ScreenShot shot, Element element, string indent)
        {
            if (element is WebView web)
            {
                AddWebView(shot, web, indent);
                return;
            }
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            if (element is View view)
                shot.Views.Add(view);

            switch (element)
            {
                case Label label:
                    AddLabel(shot, label, indent);
                    return;
                case Button button:
                    AddTarget(shot, "button", button.Text + (button.IsEnabled ? "" : " (disabled)"), () => ((IButtonController)button).SendClicked(), indent);
                    return;
                case ImageButton imageButton:
                    AddTarget(shot, "button", ImageName(imageButton.Source), () => imageButton.SendClicked(), indent);
                    return;
                case InputView input:
                    AddInput(shot, input, indent);
                    return;
                case Picker picker:
                    shot.Targets.Add(new Target { Kind = "picker", Text = picker.Title, Picker = picker });
                    shot.Lines.Add($"{indent}[picker {shot.Targets.Count(t => t.Picker != null)}] {picker.Title}: {picker.SelectedItem} (of {string.Join(", ", PickerItems(picker))})");
                    return;
                case Switch toggle:
                    AddTarget(shot, "switch", toggle.IsToggled ? "on" : "off", () => toggle.IsToggled = !toggle.IsToggled, indent);
                    return;
                case CheckBox check:
                    AddTarget(shot, "check", check.IsChecked ? "checked" : "unchecked", () => check.IsChecked = !check.IsChecked, indent);
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        shot.Lines.Add($"{indent}(busy)");
                    return;
                case ProgressBar progress:
                    shot.Lines.Add($"{indent}(progress {progress.Progress:P0})");
                    return;
                case AnimationView animation:
                    shot.Lines.Add($"{indent}(animation {animation.Animation})");
                    return;
                case CarouselView carousel:
                    // As the platform's carousel does once its items are set: show the item at Position.
                    if (carousel.CurrentItem == null && carousel.ItemsSource != null)
                        carousel.CurrentItem = carousel.ItemsSource.Cast<object>().ElementAtOrDefault(carousel.Position);
                    if (carousel.CurrentItem != null)
                        Add(shot, _carouselViews.GetValue(carousel.CurrentItem, item => ItemView(carousel.ItemTemplate, item, carousel)), indent);
                    return;
                case ItemsView items:
                    AddItems(shot, items, items.ItemsSource, items.ItemTemplate, indent);
                    return;
                case ListView list:
                    AddItems(shot, list, list.ItemsSource, list.ItemTemplate, indent);
                    return;
                case RefreshView refresh when refresh.Command != null:
                    // Pull to refresh: the view runs its command once refreshing is set.
                    AddTarget(shot, "button", "refresh", () => refresh.IsRefreshing = true, indent);
                    break;
                case Layout layout when layout.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    AddTappable(shot, layout, indent);
                    return;
            }

            foreach (var child in ((IElementController)element).LogicalChildren)
                Add(shot, child, indent);
        }

        /// <summary>
        /// The picker's choices as shown: its bound items, else its own list.
        /// </summary>
        public static List<string> PickerItems(Picker picker) =>
            picker.ItemsSource?.Cast<object>().Select(i => i?.ToString()).ToList() ?? picker.Items.ToList();

        /// <summary>
        /// A web view shows its address; it loads at once, as on a phone with a connection.
        /// </summary>
        private static void AddWebView(ScreenShot shot, WebView web, string indent)
        {
            var url = (web.Source as UrlWebViewSource)?.Url;
            shot.Lines.Add($"{indent}[web] {url}");
            if (url != null && !_loadedWebViews.TryGetValue(web, out _))
            {
                _loadedWebViews.Add(web, url);
                ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, url, WebNavigationResult.Success));
            }
        }

        /// <summary>
        /// The text of an item or a tappable view: its lines, with what can be tapped in it named
        /// by its text.
        /// </summary>
        private static string Summary(ScreenShot inner) =>
            string.Join(" | ", inner.Lines
                .Select(l => l.StartsWith("[tap] ") || l.StartsWith("[link] ") ? l.Substring(l.IndexOf(']') + 2) : l)
                .Where(l => !l.StartsWith("[") && l.Length > 0));

        private static string ImageName(ImageSource source) => source is FileImageSource file ? file.File : "image";

        private static void AddLabel(ScreenShot shot, Label label, string indent)
        {
            var tap = label.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (tap != null)
            {
                AddTarget(shot, "link", label.Text ?? label.FormattedText?.ToString(), () => tap.SendTapped(label), indent);
                return;
            }

            if (label.FormattedText != null)
            {
                shot.Lines.Add(indent + label.FormattedText);
                foreach (var span in label.FormattedText.Spans)
                {
                    var spanTap = span.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    if (spanTap != null)
                        AddTarget(shot, "link", span.Text, () => spanTap.SendTapped(label), indent);
                }
                return;
            }

            if (!string.IsNullOrEmpty(label.Text))
                shot.Lines.Add(indent + label.Text);
        }

        private static void AddInput(ScreenShot shot, InputView input, string indent)
        {
            var caption = input is LabelledEntry labelled && labelled.Label is Label captionLabel ? captionLabel.Text + ": " : "";
            shot.Targets.Add(new Target { Kind = "entry", Input = input });
            var number = shot.Targets.Count(t => t.Input != null);
            shot.Lines.Add($"{indent}[entry {number}] {caption}{input.Text} ({input.Placeholder})");
        }

        private void AddTappable(ScreenShot shot, View view, string indent)
        {
            var inner = new ScreenShot();
            foreach (var child in ((IElementController)view).LogicalChildren)
                Add(inner, child, "");
            var text = Summary(inner);
            var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().First();
            AddTarget(shot, "tap", text, () => tap.SendTapped(view), indent);
        }

        // A carousel keeps the view it made for an item, as the renderer does, so what is typed stays.
        private static readonly ConditionalWeakTable<object, View> _carouselViews = new ConditionalWeakTable<object, View>();

        // Web views already told they have loaded their page.
        private static readonly ConditionalWeakTable<WebView, object> _loadedWebViews = new ConditionalWeakTable<WebView, object>();

        private static View ItemView(DataTemplate template, object item, BindableObject container)
        {
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, container);
            var content = template?.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = (content as TextCell)?.Text ?? item?.ToString() };
            if (content is TextCell cell)
            {
                cell.BindingContext = item;
                ((Label)view).Text = cell.Text;
            }
            view.BindingContext = item;
            return view;
        }

        private void AddItems(ScreenShot shot, View itemsView, IEnumerable source, DataTemplate template, string indent)
        {
            var items = source?.Cast<object>().ToList() ?? new List<object>();
            if (items.Count == 0 && itemsView is ItemsView withEmpty && withEmpty.EmptyView != null)
            {
                if (withEmpty.EmptyView is View emptyView)
                    Add(shot, emptyView, indent);
                else
                    shot.Lines.Add(indent + withEmpty.EmptyView);
                return;
            }

            foreach (var item in items)
            {
                var view = ItemView(template, item, itemsView);
                var inner = new ScreenShot();
                Add(inner, view, "");
                var number = shot.Targets.Count(t => t.Kind == "item") + 1;
                var text = Summary(inner);
                AddTarget(shot, "item", $"{number}: {text}", () => Select(itemsView, item, view), indent);
                foreach (var swipe in Descendants(view).OfType<SwipeView>())
                    foreach (var swipeItem in swipe.RightItems.Concat(swipe.LeftItems).OfType<ISwipeItem>())
                        AddTarget(shot, "swipe", $"{(swipeItem as SwipeItem)?.Text ?? "remove"} #{number}", swipeItem.OnInvoked, indent + "  ");
            }

            if (itemsView is ItemsView loading && loading.RemainingItemsThresholdReachedCommand != null && items.Count > 0)
                AddTarget(shot, "button", "more", () => loading.RemainingItemsThresholdReachedCommand.Execute(loading.RemainingItemsThresholdReachedCommandParameter), indent);
        }

        private static IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (var descendant in Descendants(child))
                    yield return descendant;
            }
        }

        /// <summary>
        /// A tap on a list item: the list selects it and any tap gesture on the item runs.
        /// </summary>
        private static void Select(View itemsView, object item, View view)
        {
            switch (itemsView)
            {
                case SelectableItemsView selectable:
                    selectable.SelectedItem = item;
                    break;
                case ListView list:
                    list.SelectedItem = item;
                    list.NotifyRowTapped(list.ItemsSource.Cast<object>().ToList().IndexOf(item), null);
                    break;
            }

            foreach (var tap in new[] { view }.Concat(Descendants(view).OfType<View>()).SelectMany(v => v.GestureRecognizers.OfType<TapGestureRecognizer>()))
                tap.SendTapped(view);
        }
    }
}
