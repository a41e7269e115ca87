/*
 * Code-behind for a template editing page; each handler reads either the tapped label's binding
 * context or the page's ViewModel, then opens a lift editing page, confirms and deletes a day,
 * saves the built template through the global data manager, or moves from week setup to adding
 * days.
 */
using WELNOVO.Core.Model.Template;
using Xamarin.Forms;
using PrivoLia.ViewModel;
using PrivoLia.Helpers;
using Xamarin.Forms.Xaml;

namespace PrivoLia.Pages.TemplateEditor
{
    public partial class TemplateOverviewPage : TemplateOverviewXaml
    {
        public TemplateOverviewPage ()
        {
            InitializeComponent ();
        }

        public async void OnEditLiftTapped(object sender, System.EventArgs e)
        {
            // The label's binding context is taken as the lift view model, and the new page is
            // bound to that same object.
            var liftViewModel = ((sender as Label).BindingContext as TemplateLiftViewModel);
            var liftPage = new TemplateLiftPage();
            // For example, day 2 with lift name Squat gives the title "Day 2: Squat".
            liftPage.Title = $"Day {liftViewModel.Day}: {liftViewModel.LiftName}";
            liftPage.BindingContext = liftViewModel;

            await Navigation.PushAsync(liftPage);
        }

        public async void OnDeleteDayTapped(object sender, System.EventArgs e)
        {
            var parentLabel = (sender as Label);
            var dayVM = parentLabel.BindingContext as TemplateDayViewModel;
            var deleteConfirmation = await DisplayAlert("Delete", "Are you sure you want to delete this day? This cannot be undone.", "Delete", "Cancel");
            // Only the Delete button returns true; Cancel leaves the day in place.
            if (deleteConfirmation)
            {
                ViewModel.DeleteDay(dayVM);
            }
        }

        public async void OnSaveClicked (object sender, System.EventArgs e)
        {
            var template = ViewModel.ConstructTemplate();

            //save and make alert
            Globals.DataManager.SaveTemplate(template);

            await DisplayAlert ("Saved!", "Save successful!", "OK");
        }

        public async void OnCreateTemplateClicked(object sender, System.EventArgs e)
        {
            //hide those
            weeksGrid.IsVisible = false;
            btnCreateTemplate.IsVisible = false;
            // Marks week setup as done on the view model before the first day is added.
            ViewModel.HasSetWeeks = true;

            //so we can add a day
            ViewModel.ExecuteAddDayCommand();
        }

    }
}
