/*
 * Builds a tappable list of lifts from a List<LiftSummaryViewModel> binding context and opens a
 * sets page for whichever lift is tapped. Each binding context change rebuilds the list, with
 * lifts sorted by name and a set count as each item's detail. Tapping a lift reorders its Sets by
 * weight then date, or by date alone, depending on GroupBySwitch. It then pushes CycleEval_AMRAPs
 * bound to that same view model.
 */
using PrivoLia.ViewModel;
using Syncfusion.SfChart.XForms;
using System.Collections.Generic;
using System.Xml.Serialization;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Linq;
using PrivoLia.Views;
using PrivoLia.Helpers;

namespace PrivoLia.Pages.CycleEval
{
	public partial class AMRAPLiftSelectionPage : ContentPage
	{
		public class LiftItem: LessShittyListViewItem
		{
			public LiftSummaryViewModel PageBindingContext { get; set; }
		}
		public AMRAPLiftSelectionPage()
		{
			this.InitializeComponent();
			SelectionList.ItemTapped += SelectionList_ItemTapped;
			this.BindingContextChanged += AMRAPLiftSelectionPage_BindingContextChanged;
		}
		private void AMRAPLiftSelectionPage_BindingContextChanged(object sender, System.EventArgs e)
		{
			// A binding context of any other type, or null, leaves the list as it was.
			var liftList = BindingContext as List<LiftSummaryViewModel>;
			if (liftList == null) return;
			var listItems = new List<LiftItem>();
			var orderedLifts = liftList.OrderBy(l => l.LiftName);
			foreach (LiftSummaryViewModel lift in orderedLifts)
			{
				// For example, 3 sets gives "3 sets included", while a count of 0 or 1 uses the
				// singular "set".
				var detail = string.Format("{0} {1} included", lift.Sets.Count, lift.Sets.Count > 1 ? "sets" : "set");
				LiftItem item = new LiftItem { Text = lift.LiftName, Detail = detail, PageBindingContext = lift };
				listItems.Add(item);
			}
			SelectionList.ItemsSource = listItems;
		}

		private async void SelectionList_ItemTapped(object sender, object BindingContext)
		{
			var item = (LiftItem)BindingContext;
			var setsPage = new CycleEval_AMRAPs();
			if (GroupBySwitch.IsToggled)
			{
				// The sorted copy replaces Sets on the shared view model, so the pushed page and
				// later taps see this order.
				item.PageBindingContext.Sets = item.PageBindingContext.Sets.OrderBy(s => s.Weight).ThenBy(s => s.Date).ToList();
			}
			else
			{
				item.PageBindingContext.Sets = item.PageBindingContext.Sets.OrderBy(s => s.Date).ToList();
			}
			setsPage.BindingContext = item.PageBindingContext;
			setsPage.Title = item.Text;
			await Navigation.PushAsync(setsPage);
		}
	}
}
