/*
 * Shows a menu of cycle tools and opens the page for whichever tool is tapped. SetList binds five
 * entries, each pairing a label with a page type, and subscribes to taps. The tap handler creates
 * the page by reflection, titles it with the entry's text and pushes it. Pressing back sends the
 * app to MasterPage.GoToMyWorkout instead of popping this page.
 */
using System;
using System.Collections.Generic;
using PrivoLia.Pages.CycleEditor;
using PrivoLia.Pages.TemplateEditor;
using PrivoLia.Pages.Menu;
using PrivoLia.Views;
using Xamarin.Forms;

namespace PrivoLia.Pages
{
    public partial class CycleToolsPage : ContentPage
    {
        public CycleToolsPage()
        {
            InitializeComponent();
            SetList();
        }

        private void SetList()
        {
            // List order is display order. Each TargetPage must be a Page subclass with a public
            // parameterless constructor, because the tap handler creates it by reflection.
            var itemSource = new List<TargetPageListItem>
            {
                new TargetPageListItem()
                {
                    Text = "Change Cycle",
                    Detail = "Change the currently active Cycle",
                    TargetPage = typeof(ChangeCyclePage)
                },
                new TargetPageListItem()
                {
                    Text = "Cycle Editor",
                    Detail = "Create and edit Cycles of a WELNOVO Template",
                    TargetPage = typeof(ChooseSourcePage)
                },
                new TargetPageListItem()
                {
                    Text = "Cycle Evaluation",
                    Detail = "View statistics and data about your past Cycles",
                    TargetPage = typeof(CycleEvaluationPage)
                },
                new TargetPageListItem()
                {
                    Text = "Data Backup",
                    Detail = "Export a backup of your workout history",
                    TargetPage = typeof(DataBackupPage)
                },
                new TargetPageListItem()
                {
                    Text = "Template Editor",
                    Detail = "Create your own Templates to start Cycles of",
                    TargetPage = typeof(TemplateOverviewPage)
                }
            };

            ToolsList.ItemsSource = itemSource;
            // Subscribed once per page instance, since SetList runs only from the constructor.
            ToolsList.ItemTapped += ToolsList_ItemTapped;
        }

        private async void ToolsList_ItemTapped(object sender, object BindingContext)
        {
            var item = (TargetPageListItem)BindingContext;
            // Entries without a target page do nothing when tapped.
            if (item.TargetPage == null) return;

            // Activator.CreateInstance throws if the type has no public parameterless constructor,
            // and the cast throws if the instance is not a Page.
            var nextPage = (Page)Activator.CreateInstance(item.TargetPage);
            nextPage.Title = item.Text;

            await Navigation.PushAsync(nextPage);
        }

        protected override bool OnBackButtonPressed()
        {
            ((MasterPage)Application.Current.MainPage).GoToMyWorkout();
            // Returning true marks the press as handled, so Xamarin.Forms does not also pop this
            // page.
            return true;
        }
    }
}
