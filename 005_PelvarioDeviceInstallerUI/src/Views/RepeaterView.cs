/*
 * Builds a stack of views from a bound item sequence and a template, one view per item, with the
 * item as that view's binding context. Any change of the source or the template rebuilds the whole
 * stack from scratch. For observable sources, any change to the items does too.
 */
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Views
{
    /// <summary>
    /// A stack of one <see cref="ItemTemplate"/> view per item of <see cref="ItemsSource"/>, rebuilt
    /// when the items change.
    /// </summary>
    public class RepeaterView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeaterView),
            propertyChanged: (bindable, oldValue, newValue) => ((RepeaterView)bindable).OnItemsSourceChanged(oldValue as INotifyCollectionChanged, newValue as INotifyCollectionChanged));

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterView),
            propertyChanged: (bindable, oldValue, newValue) => ((RepeaterView)bindable).Populate());

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        private void OnItemsSourceChanged(INotifyCollectionChanged oldItems, INotifyCollectionChanged newItems)
        {
            // The old collection is unhooked so its changes no longer rebuild this view. A source
            // that raises no collection changes is rendered once per assignment.
            if (oldItems != null) oldItems.CollectionChanged -= Items_CollectionChanged;
            if (newItems != null) newItems.CollectionChanged += Items_CollectionChanged;
            Populate();
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Populate();

        private void Populate()
        {
            // Every change clears and recreates all children, so adding one item to a list of ten
            // creates ten new views. A null source or a null template leaves the stack empty.
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null) return;

            foreach (var item in ItemsSource)
            {
                // A template selector chooses a template per item; a plain template is used for
                // all items.
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                var view = (View)template.CreateContent();
                view.BindingContext = item;
                Children.Add(view);
            }
        }
    }
}
