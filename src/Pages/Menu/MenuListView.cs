/*
 * List view showing its own MenuListData; each row is an ImageCell bound to a MenuItem's Title,
 * TextColor and IconSource.
 */
using Xamarin.Forms;

namespace PrivoLia.Pages.Menu
{
    public class MenuListView : ListView
    {
        public MenuListData Data { get; set; }

        public MenuListView()
        {
            Data = new MenuListData ();

			ItemsSource = Data;
            VerticalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = Color.Transparent;
            var cell = new DataTemplate(typeof(ImageCell));
            // Binding paths are MenuItem property names given as strings, so renaming those
            // properties breaks the cells without any compile error.
            cell.SetBinding(ImageCell.TextProperty, "Title");
            cell.SetBinding(ImageCell.TextColorProperty, "TextColor");
            cell.SetBinding(ImageCell.ImageSourceProperty, "IconSource");
            ItemTemplate = cell;

        }
    }

}
