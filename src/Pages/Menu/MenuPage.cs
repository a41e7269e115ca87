/*
 * Flyout page content: a gray MENU caption above the MenuListView, stacked with no spacing on the
 * app's dark background. MasterPage reads Menu to wire up selection.
 */
using Xamarin.Forms;
using PrivoLia.Helpers;

namespace PrivoLia.Pages.Menu
{
    public class MenuPage : ContentPage
    {
        public MenuListView Menu { get; set; }

        public MenuPage()
        {           
            this.Icon = "hamburger.png";
            this.Title = "menu"; // The Title property must be set.
            this.BackgroundColor = AppSettings.DarkGrayColor;

            // The same instance is shown in this layout and exposed through Menu, so MasterPage
            // subscribes to the list the user actually sees.
            Menu = new MenuListView();

            var masterMenuLabel = new ContentView
            {
                Padding = new Thickness(10, 36, 0, 5),
                Content = new Label
                {
                    TextColor = Color.FromHex("AAAAAA"),
                    Text = "MENU"
                }
            };

            var menuLayout = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            menuLayout.Children.Add(masterMenuLabel);
            menuLayout.Children.Add(Menu);

            Content = menuLayout;
            
        }
       
    }
     
}
