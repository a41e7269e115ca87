/*
 * Shows a checklist of lifts from a dictionary of volume summaries keyed by lift name, then graphs
 * the checked lifts' volume over time. Initialize runs on every Appearing but builds the list only
 * once: an "All" entry first, then one entry per lift in key order. Each lift entry's Context
 * holds that lift's volume points sorted by date. OnMakeGraphClicked gathers the Context of each
 * checked lift entry and pushes a line chart from Graphing.CreateLineGraph on a new page.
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
	public partial class CycleEval_VolumeGraph : ContentPage
	{
		List<LessShittyListViewItem> _liftChoices = new List<LessShittyListViewItem>();
		public CycleEval_VolumeGraph()
		{
			this.InitializeComponent();
			this.Appearing += CycleEval_VolumeGraph_Appearing;
		}
		private void CycleEval_VolumeGraph_Appearing(object sender, System.EventArgs e)
		{
			this.Initialize();
		}
		private void Initialize()
		{
			// A non-empty _liftChoices means the list is already built, so returning to the page
			// keeps the existing items and their checked state.
			if (_liftChoices.Count > 0) return;
			// The cast requires BindingContext to be this dictionary by the time the page first
			// appears.
			Dictionary<string, List<VolumeSummaryViewModel>> volumesByLift = (Dictionary<string, List<VolumeSummaryViewModel>>)BindingContext;
			_liftChoices.Add(new LiftSelectionItem { Text = "All", IsAll = true });
			foreach (string key in volumesByLift.Keys.OrderBy(k => k))
			{
				List<VolumeSummaryViewModel> setSummary = volumesByLift[key].OrderBy(v => v.Date).ToList();
				List<ChartDataPoint> results = setSummary.Select(v => new ChartDataPoint(v.Date, v.TotalVolume)).ToList();
				LessShittyListViewItem item = new LessShittyListViewItem
				{
					Text = key,
					Detail = string.Format("{0} sets included", setSummary.Count),
					Context = new GraphData { Label = key, Data = results }
				};
				_liftChoices.Add(item);
			}
			LiftList.ItemsSource = _liftChoices;
		}
		public async void OnMakeGraphClicked(object sender, System.EventArgs e)
		{
			List<GraphData> graphData = new List<GraphData>();
			foreach (var lsli in _liftChoices)
			{
				// The "All" entry has no GraphData Context, so it is skipped even when checked.
				if (!lsli.IsChecked || lsli.IsAll) continue;
				graphData.Add((GraphData)lsli.Context);
			}
			var graphPage = new ContentPage { Title = "Volume" };
			var chart = Helpers.Graphing.CreateLineGraph(graphData, "Volume");
			graphPage.Content = chart;
			await Navigation.PushAsync(graphPage);
		}
	}
}
