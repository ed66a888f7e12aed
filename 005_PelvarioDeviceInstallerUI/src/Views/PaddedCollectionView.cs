using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Views
{
    /// <summary>
    /// A vertical list with space between its items and at its top and bottom (room for a
    /// floating button).
    /// </summary>
    public class PaddedCollectionView : CollectionView
    {
        public PaddedCollectionView()
        {
            ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 8 };
            Header = new BoxView { HeightRequest = 8, Color = Color.Transparent };
            Footer = new BoxView { HeightRequest = 88, Color = Color.Transparent };
        }
    }
}
