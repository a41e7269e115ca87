/*
 * Lists every cycle the cycle manager returns that is not yet completed, with each item carrying
 * its cycle as context and its name as text. Tapping an item makes that cycle the active one in
 * the app settings and sends the main page to the workout screen.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using WELNOVO.Core.Model.Cycle;
using PrivoLia.Helpers;
using PrivoLia.Views;
using PrivoLia.Pages.Menu;

namespace PrivoLia.Pages
{
    public partial class ChangeCyclePage : ContentPage
    {
        public ChangeCyclePage()
        {
            InitializeComponent();
            SetList();
        }

        private void SetList()
        {
            List<LessShittyListViewItem> items = new List<LessShittyListViewItem>();

            foreach (CycleModel cycle in Globals.CycleManager.GetAllCycles())
            {
                if (!cycle.IsCompleted)
                {
                    LessShittyListViewItem item = new LessShittyListViewItem()
                    {
                        Context = cycle,
                        Text = cycle.Name
                    };

                    items.Add(item);
                }
            }

            CycleList.ItemsSource = items;

            CycleList.ItemTapped += CycleList_ItemTapped;
        }

        private void CycleList_ItemTapped(object sender, object BindingContext)
        {
            // Requires the application's main page to be a MasterPage; any other page type makes
            // the cast throw.
            AppSettings.ActiveCycle = (CycleModel)((LessShittyListViewItem)BindingContext).Context;

            ((MasterPage)Application.Current.MainPage).GoToMyWorkout();
        }
    }
}
