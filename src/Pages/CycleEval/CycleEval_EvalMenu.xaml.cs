/*
 * Lists the cycle-evaluation analyses as tappable menu items, each pairing a label with a page
 * type and optional data. Tapping an item builds that page by reflection, gives it the item's data
 * or the whole view model as binding context, titles it and pushes it onto the navigation stack.
 */
using PrivoLia.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PrivoLia.Views;
using System.Collections.Generic;

namespace PrivoLia.Pages.CycleEval {


    public partial class CycleEval_EvalMenu : ContentPage {

        public CycleEvaluationViewModel ViewModel { get; set; }
        public CycleEval_EvalMenu(CycleEvaluationViewModel viewModel) {
            InitializeComponent();

            // we need custom binding context... >:[
            this.ViewModel = viewModel;
        

            // This must run after ViewModel is assigned, because each item reads its summary from
            // ViewModel when the list is built.
            SetList();
        }

        void SetList() {
            List<TargetPageListItem> listItems = new List<TargetPageListItem>();

            listItems.Add(new TargetPageListItem() {
                Text = "Tier 1 - AMRAP / MRS",
                Detail = "Breakdown of Tier 1 AMRAP and MRS Performance",
                TargetPage = typeof(AMRAPLiftSelectionPage),
                PageBindingContext = ViewModel.T1AmrapSummary
            });

            listItems.Add(new TargetPageListItem() {
                Text = "Tier 2 - AMRAP / MRS",
                Detail = "Breakdown of Tier 2 AMRAP and MRS Performance",
                TargetPage = typeof(AMRAPLiftSelectionPage),
                PageBindingContext = ViewModel.T2AmrapSummary
            });

            listItems.Add(new TargetPageListItem() {
                Text = "Tier 3 - MRS",
                Detail = "Breakdown of Tier 3 Max Rep Set Performance (highest rep set)",
                TargetPage = typeof(AMRAPLiftSelectionPage),
                PageBindingContext = ViewModel.T3AmrapSummary
            });

            // This item has no PageBindingContext, so when it is tapped the page receives the
            // whole ViewModel instead.
            listItems.Add(new TargetPageListItem() {
                Text = "Graph: Lift Rep Maxes",
                Detail = "Graph of estimated rep maxes",
                TargetPage = typeof(CycleEval_LiftGraph)
            });

            // This item and the next open the same page type and differ only in the summary passed
            // to it.
            listItems.Add(new TargetPageListItem() {
                Text = "Graph: Lift Volume",
                Detail = "Graph of total volume (weight x reps)",
                TargetPage = typeof(CycleEval_VolumeGraph),
                PageBindingContext = ViewModel.VolumeSummary
            });

            listItems.Add(new TargetPageListItem() {
                Text = "Graph: Lift Volume (Reps)",
                Detail = "Graph of rep-only volume",
                TargetPage = typeof(CycleEval_VolumeGraph),
                PageBindingContext = ViewModel.RepVolumeSummary
            });


            AnalysisOptionsList.ItemsSource = listItems;
            // SetList runs only from the constructor, so the handler is attached once.
            AnalysisOptionsList.ItemTapped += AnalysisOptionsList_ItemTapped;
        }

        async void AnalysisOptionsList_ItemTapped(object sender, object BindingContext) {
            // The tapped item arrives as the second argument; any other type makes this cast throw
            // InvalidCastException.
            TargetPageListItem listItem = (TargetPageListItem)BindingContext;

            if(listItem.TargetPage == null)
                return;

            // CreateInstance needs a public parameterless constructor on the target page type.
            Page targetPage = (Page)System.Activator.CreateInstance(listItem.TargetPage);

            if (listItem.PageBindingContext != null)
                targetPage.BindingContext = listItem.PageBindingContext;
            else
                targetPage.BindingContext = ViewModel;

            // The menu label replaces any title the page sets for itself.
            targetPage.Title = listItem.Text;

            await Navigation.PushAsync(targetPage);
        }
    }
}
