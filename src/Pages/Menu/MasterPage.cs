/*
 * Hosts the flyout menu and the detail area. It registers itself with BasePage, builds the
 * MenuPage, and replaces the detail page whenever a menu entry is selected, starting on My
 * Workout.
 */
using System;
using Xamarin.Forms;
using PrivoLia.Helpers;

namespace PrivoLia.Pages.Menu
{
	public class MasterPage : MasterDetailPage
	{
		private MenuPage _menuPage;

		public MasterPage()
		{
			BasePage.SetMasterPage(this);

			MasterBehavior = MasterBehavior.Popover;
			Icon = "hamburger.png";
			_menuPage = new MenuPage();
			_menuPage.Menu.ItemSelected += Menu_ItemSelected;
			Master = _menuPage;

			GoToMyWorkout();
		}

		private void Menu_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// Clearing the selection in NavigateTo raises this event again with null, and that
			// call is ignored here.
			if (e.SelectedItem == null) return;

			var item = e.SelectedItem as MenuItem;
			NavigateTo(item);
		}

		public async void GoToMyWorkout()
		{
			NavigateTo(_menuPage.Menu.Data.MyWorkoutItem);
		}

		
		public async void NavigateTo(MenuItem menu)
		{
			try
			{
				if (menu.TargetPage != null)
				{ // set detail page (navigation stack)
					Page displayPage = menu.GetPage();
					if (displayPage != null)
					{
						NavigationPage detailPage = new NavigationPage(displayPage) { 
							BarBackgroundColor = AppSettings.DarkGrayColor, 
							BarTextColor = Color.White 
						};
						this.Detail = detailPage;
					}
					// The flyout closes even when GetPage returns null and the old detail page
					// stays.
					IsPresented = false;

					if (menu.ClearSelection)
						((MenuPage)Master).Menu.SelectedItem = null;
				}
			}
			catch (Exception ex)
			{
				var error = ex.Message;
			}
		}

	}
}
