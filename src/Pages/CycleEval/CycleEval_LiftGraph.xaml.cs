/*
 * Builds a page that charts estimated rep maxes per lift over time. On first appearance,
 * Initialize merges the T1, T2 and T3 AMRAP summaries of the bound view model by lift name. For
 * each date it keeps only the best estimated 1RM and turns these into chart points per list item.
 * The picker sets the rep count. The make-graph handler turns each checked lift into graph data,
 * rescaling the points when the rep count is above 1, and pushes a new page holding a line chart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;

namespace PrivoLia.Pages.CycleEval
{
	public partial class CycleEval_LiftGraph : ContentPage
	{

        /// <summary>
        /// Stays null until the page first appears, so OnMakeGraphClicked depends on Initialize
        /// having run.
        /// </summary>
        private List<LiftSelectionItem> _liftChoices;
        public CycleEval_LiftGraph()
        {
            InitializeComponent();

            Appearing += CycleEval_LiftGraph_Appearing;
        }

        private void CycleEval_LiftGraph_Appearing(object sender, EventArgs e)
        {
            Initialize();
        }

        private void Initialize()
        {
            RepMaxPicker.SelectedIndex = 0;

            // The cast throws if the BindingContext is another type.
            var viewModel = (ViewModel.CycleEvaluationViewModel) this.BindingContext;
            var lifts = new List<ViewModel.LiftSummaryViewModel>();
            lifts.AddRange(viewModel.T1AmrapSummary);
            lifts.AddRange(viewModel.T2AmrapSummary);
            lifts.AddRange(viewModel.T3AmrapSummary);
            _liftChoices = GetItemList(lifts);

            LiftList.ItemsSource = _liftChoices;

            // No more picking
            Appearing -= CycleEval_LiftGraph_Appearing;
        }

        private List<LiftSelectionItem> GetItemList(List<ViewModel.LiftSummaryViewModel> lifts)
        {
            var items = new List<LiftSelectionItem>
            {
                // 'All' is the first item
                new LiftSelectionItem() {Text = "All", IsAll = true}
            };

            // Run through and get each lift to add all of its occurences

            var dictionary = new Dictionary<string, List<ViewModel.SetSummaryViewModel>>();
            // Lifts that share a name across tiers are pooled into one list of sets.
            foreach (var lift in lifts.OrderBy(l => l.LiftName))
            {
                if (!dictionary.ContainsKey(lift.LiftName))
                {
                    dictionary.Add(lift.LiftName, new List<ViewModel.SetSummaryViewModel>());
                }
                dictionary[lift.LiftName].AddRange(lift.Sets);
            }

            // Run through and for each lift name, just take the best set for a given date
            foreach (var liftName in dictionary.Keys)
            {
                var sets = dictionary[liftName];
                // A lift name with no sets gets no list item and so can't be graphed.
                if (!sets.Any()) continue;

                // Keeps the highest Est1RM per date, ordered by ascending date. For example, two
                // sets on one date with 100 and 110 give a single point of 110.
                var liftSets =
                    sets.GroupBy(s => s.Date, (key, g) => g.OrderByDescending(s => s.Est1RM).FirstOrDefault()).OrderBy(s => s.Date)
                        .ToList();

                var listitem = new LiftSelectionItem
                {
                    Text = liftName,
                    Detail = $"{liftSets.Count} {(liftSets.Count > 1 ? "sets" : "set")} included"
                };

                foreach (var liftSet in liftSets)
                {
                    var dataPoint = new ChartDataPoint(liftSet.Date, liftSet.Est1RM);
                    listitem.BaseData.Add(dataPoint);
                }
                items.Add(listitem);
            }

            return items;
        }

        public async void OnMakeGraphClicked(object sender, EventArgs e)
        {
            var graphList = new List<Helpers.GraphData>();
            foreach (var choice in _liftChoices)
            {
                // The "All" entry is skipped even when checked, so it never becomes its own line.
                if (!choice.IsChecked || choice.IsAll) continue;

                graphList.Add(GetGraphItem(choice));
            }

            var graphs = new ContentPage
            {
                Title = $"Est. {_repMaxSelection} Rep Max"
            };

            // If nothing is checked, an empty list is still charted and the page is pushed.
            var chart = Helpers.Graphing.CreateLineGraph(graphList, "Weight");
            graphs.Content = chart;

            await Navigation.PushAsync(graphs);
        }

        private int _repMaxSelection = 1;
        private void RepMaxPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The picker entry text is parsed as an integer, and Convert.ToInt32 throws if it
            // isn't numeric.
            var selection = RepMaxPicker.Items[RepMaxPicker.SelectedIndex];
            _repMaxSelection = Convert.ToInt32(selection);
        }

        private Helpers.GraphData GetGraphItem(LiftSelectionItem item)
        {
            var datapoints = new List<ChartDataPoint>();
            if (_repMaxSelection == 1)
            {
                // BaseData already holds 1RM values, so a rep count of 1 uses them directly.
                // ToList copies them, so the chart doesn't share the item's list.
                datapoints = item.BaseData.ToList();
            }
            else
            {
                // Need to estimate reps max
                foreach (var datapoint in item.BaseData)
                {
                    // Each Y value is taken as a one-rep max and converted to the estimated max
                    // for the chosen reps, while the date on X is kept.
                    var estRepMax = WELNOVOMethod.Helpers.WeightMath.EstimatedMaxByReps(datapoint.YValue, _repMaxSelection);
                    var newDatapoint = new ChartDataPoint(datapoint.XValue, estRepMax);
                    datapoints.Add(newDatapoint);
                }
            }

            return new Helpers.GraphData
            {
                Data = datapoints,
                Label = item.Text
            };
        }
    }

    public class LiftSelectionItem : Views.LessShittyListViewItem
    {
        /// <summary>
        /// Holds one point per date, ascending, filled once in GetItemList.
        /// </summary>
        public List<ChartDataPoint> BaseData { get; set; } = new List<ChartDataPoint>();
    }
}
