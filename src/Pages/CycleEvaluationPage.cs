/*
 * Lets the user pick which cycles to evaluate, then opens the evaluation menu. The constructor
 * fills CycleList with an "All" entry followed by one entry per cycle from Globals.CycleManager,
 * keeping only completed cycles when the app setting asks for that. The run button collects the
 * chosen cycle Ids and passes them to the view model's RunCycleAnalysis. It then pushes
 * CycleEval_EvalMenu, built on that same view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELNOVO.Core.Model.Cycle;
using PrivoLia.Pages.CycleEval;
using PrivoLia.Helpers;
using PrivoLia.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrivoLia.Pages
{
    public partial class CycleEvaluationPage : CycleEvaluationXaml
    {
        /// <summary>
        /// Kept in its own field so the click handler can test the "All" entry directly; it is also
        /// the first element of _cycleChoices.
        /// </summary>
        private CycleListItem _selectAll;
        /// <summary>
        /// Bound as CycleList's ItemsSource; the click handler reads each entry's IsChecked back
        /// from this list.
        /// </summary>
        private List<CycleListItem> _cycleChoices;

        public CycleEvaluationPage()
        {
            InitializeComponent();
            SetCycleChoices();
        }

        public async void OnRunEvalClicked(object sender, EventArgs e)
        {
            var checkedItems = new List<Guid>();
            // With "All" checked, every entry's Id is taken no matter what its own IsChecked says;
            // otherwise only checked entries contribute.
            if(_selectAll.IsChecked)
            {
                checkedItems.AddRange(_cycleChoices.Select(c => c.Id));
            }
            else
            {
                checkedItems.AddRange(_cycleChoices.Where(c => c.IsChecked).Select(c => c.Id));
            }

            // The analysis runs before navigation, and the menu page is handed this same ViewModel
            // instance, so it works on the view model that ran the analysis.
            ViewModel.RunCycleAnalysis(checkedItems);
            var nextPage = new CycleEval_EvalMenu(ViewModel)
            {
                Title = "Cycle Evaluation Menu"
            };
            await Navigation.PushAsync(nextPage);
        }

        private void SetCycleChoices()
        {
            var cycles = Globals.CycleManager.GetAllCycles();

            // When the setting is on, incomplete cycles are dropped; for example, three cycles
            // with one incomplete give two cycle entries after "All".
            if(AppSettings.LimitEvalToCompletedCycles)
            {
                cycles = cycles.Where(c => c.IsCompleted).ToList();
            }

            _cycleChoices = new List<CycleListItem>();

            _selectAll = new CycleListItem()
            {
                Text = "All",
                Detail = "Include All Cycles",
                IsAll = true
            };
            _cycleChoices.Add(_selectAll);

            foreach(CycleModel cycle in cycles)
            {
                // Name and DateRange write through to Text and Detail; a missing first or last day
                // shows as "??", so a cycle with only FirstDay reads "MM/dd - ??".
                var item = new CycleListItem
                {
                    Name = cycle.Name,
                    DateRange = $"{cycle.FirstDay?.ToString("MM/dd") ?? "??"} - {cycle.LastDay?.ToString("MM/dd") ?? "??"}",
                    Id = cycle.Id
                };
                _cycleChoices.Add(item);
            }

            CycleList.ItemsSource = _cycleChoices;
        }
    }

    /// <summary>
    /// List entry whose Name and DateRange are aliases for the base Text and Detail, plus the cycle
    /// Id that the run button passes to the analysis.
    /// </summary>
    public class CycleListItem : LessShittyListViewItem
    {
        public Guid Id { get; set; }

        public string Name
        {
            get { return Text; }
            set { Text = value; }
        }

        public string DateRange
        {
            get { return Detail; }
            set { Detail = value; }
        }
    }
}
