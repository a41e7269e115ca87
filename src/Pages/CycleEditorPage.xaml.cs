/*
 * Builds an editing form for the cycle in ViewModel.EditingCycle, with one section per day, and
 * saves it. Each time the page appears, BuildUI pairs every cycle lift with the template lift of
 * the same id in the template day at the same index. It renders a name entry for each lift, and a
 * training-max entry as well for lifts that are not body weight. Entries write straight back into
 * the cycle model as the user types. TM rows that share the same name copy values to each other on
 * unfocus through the shared _tmPairs list. Saving persists the cycle, then the user can stay or
 * jump to the workout page.
 */
using WELNOVO.Core.Model.Cycle;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using PrivoLia.Helpers;
using PrivoLia.Views;
using WELNOVO.Core.Model.Template;
using WELNOVO.Core.Model.Cycle.Tier3;
using WELNOVO.Core.Model.Template.Tier3;

namespace PrivoLia.Pages
{
    public partial class CycleEditorPage : CycleEditorXaml
    {
        /// <summary>
        /// Used both to format TMs for display and to parse them back, so the decimal separator is
        /// always "." whatever the device culture.
        /// </summary>
        readonly NumberFormatInfo parseFormat = new NumberFormatInfo() { NumberDecimalSeparator = "." };
        double labelSmall = UISettings.LabelSmall;
        double labelMedium = UISettings.LabelMedium;
        double labelLarge = UISettings.LabelLarge;
        double entryMedium = UISettings.EntryMedium;
        TierToColorConverter tierColorConverter = new TierToColorConverter();

        /// <summary>
        /// Holds only weighted lift rows, since body-weight lifts have no TM entry. The unfocus
        /// handlers read this field when they run, so they see the list from the latest BuildUI.
        /// </summary>
        List<TMPair> _tmPairs = new List<TMPair>();

        /// <summary>
        /// Links the name entry and TM entry of one lift row so rows with equal names can be found
        /// and kept in sync.
        /// </summary>
        class TMPair
        {
            public Entry LiftName { get; set; }
            public Entry TM { get; set; }
        }

        public CycleEditorPage()
        {
            InitializeComponent();

            // The form is rebuilt on each appearance rather than once, so it always reflects the
            // current EditingCycle.
            Appearing += CycleEditorPage_Appearing;
		}

        private void CycleEditorPage_Appearing(object sender, EventArgs e)
        {
            BuildUI();
        }

        public async void OnSaveClicked(object sender, EventArgs e)
        {
            var cycle = ViewModel.EditingCycle;

            Globals.DataManager.SaveCycle(cycle);
            AppSettings.HasCycles = true;

            // The workout page is flagged for refresh only when the saved cycle is the one
            // currently active.
            if (AppSettings.ActiveCycle?.Id == cycle.Id)
            {
                AppSettings.ShouldRefreshWorkoutPage = true;
            }

            // DisplayAlert returns true for the accept button, "Continue Editing", and false for
            // "Go to My Workout".
            var answer = await DisplayAlert("Save Successful!", "What would you like to do next?",
                "Continue Editing",
                "Go to My Workout");

            if (!answer)
            {
                var master = (Menu.MasterPage)Application.Current.MainPage;

                // The saved cycle becomes active when there is no active cycle, or when the active
                // one is completed and this one is not. For example, with a completed active cycle
                // and an unfinished saved cycle, the saved cycle takes over; a still-running
                // active cycle is left in place.
                if ((AppSettings.ActiveCycle != null && AppSettings.ActiveCycle.IsCompleted && !cycle.IsCompleted) || 
                    AppSettings.ActiveCycle == null)
                {
                    AppSettings.ActiveCycle = cycle;
                }

                master.GoToMyWorkout();
            }
        }

        void BuildUI()
        {
            // BuildUI runs on every Appearing, so the days of an earlier build are cleared and the
            // pair list is reset here to keep name/TM pairs from that build out of the duplicate
            // matching.
            topStack.Children.Clear();
            _tmPairs = new List<TMPair>();

            var cycle = ViewModel.EditingCycle;
            var template = Globals.CycleManager.GetTemplateById(cycle.TemplateId);

            for (int i = 0; i < cycle.Days.Count; i++)
            {
                var day = cycle.Days[i];

                StackLayout dayStack = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 10,
                };

                Grid titleGrid = new Grid();
                Label dayTitle = new Label()
                {
                    FontSize = labelLarge,
                    TextColor = AppSettings.PrettyBlueColor,
                    Text = day.DayLabel
                };

                BoxView line = new BoxView
                {
                    HeightRequest = 1,
                    BackgroundColor = AppSettings.PrettyBlueColor,
                    VerticalOptions = LayoutOptions.End,
                };

                titleGrid.Children.Add(dayTitle);
                titleGrid.Children.Add(line);
                dayStack.Children.Add(titleGrid);

                // WELNOVO has orders for some lifts, so need to combine lists of different tiers and sort them by order
                List<LiftLayout> liftLayouts = new List<LiftLayout>();

                foreach (var lift in day.Lifts)
                {
                    // Template day i is taken by position, and the lift is matched by
                    // TemplateLiftId. A cycle lift with no match gets no row at all.
                    var liftModel = template.Days[i].Lifts.FirstOrDefault(l => l.Id == lift.TemplateLiftId);
                    if (liftModel != null)
                    {
                        StackLayout stack = new StackLayout();

                        var nameEntry = new Entry()
                        {
                            Text = lift.Name,
                            FontSize = entryMedium,
                            TextColor = (Color)tierColorConverter.Convert(lift.TierNumber, null, null, null),
                        };
                        // The name is stored on every keystroke with no validation, so an empty
                        // name is kept as is.
                        nameEntry.TextChanged += async (object o, TextChangedEventArgs e) =>
                        {
                            lift.Name = nameEntry.Text;
                        };

                        if (lift.IsBodyWeight)
                        {
                            stack.Children.Add(nameEntry);
                        }
                        else 
                        {
                            Grid grid = new Grid();

                            // The name column gets 8 of 10 star shares of the width left after the
                            // auto-sized "TM: " label, and the TM entry gets the other 2.
                            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
                            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

                            // A TM of zero or less shows as empty, which brings up the "?"
                            // placeholder. The format drops trailing zeros, so 102.50 shows as
                            // "102.5".
                            string tm = lift.TrainingMax > 0 ? lift.TrainingMax.ToString("0.############################", parseFormat) : "";

                            var tmEntry = new Entry()
                            {
                                Text = tm,
                                FontSize = entryMedium,
                                Keyboard = Keyboard.Numeric,
                                Placeholder = "?",
                                VerticalOptions = LayoutOptions.Center
                            };

                            var pair = new TMPair { LiftName = nameEntry, TM = tmEntry };
                            _tmPairs.Add(pair);

                            tmEntry.TextChanged += async (object o, TextChangedEventArgs e) =>
                            {
                                decimal value;
                                // Only digits and one "." are accepted: no sign, thousands
                                // separator or surrounding spaces. "102.5" gives 102.5, while "",
                                // "-5", " 100" or "100,5" fail and set TrainingMax to 0.
                                if (decimal.TryParse(tmEntry.Text, NumberStyles.AllowDecimalPoint, parseFormat, out value))
                                {
                                    lift.TrainingMax = value;
                                }
                                else
                                {
                                    lift.TrainingMax = 0;
                                }
                            };

                            tmEntry.Unfocused += async (object o, FocusEventArgs e) =>
                            {
                                // Names are compared with exact, case-sensitive equality. Setting
                                // dupe.TM.Text fires that entry's own TextChanged handler, which
                                // updates its lift's TrainingMax too.
                                var duplicates = _tmPairs.Where(p => p != pair && p.LiftName.Text == nameEntry.Text);

                                if (duplicates.Any())
                                {
                                    foreach (var dupe in duplicates)
                                    {
                                        dupe.TM.Text = tmEntry.Text;
                                    }
                                }
                            };

                            nameEntry.Unfocused += async (object o, FocusEventArgs e) =>
                            {
                                // Only the first other row with the same name is consulted.
                                // Copying its TM into tmEntry fires the TextChanged handler above,
                                // so this lift's TrainingMax follows.
                                var dupe = _tmPairs.FirstOrDefault(p => p != pair && p.LiftName.Text == nameEntry.Text);

                                if (dupe != null && dupe.TM.Text != tmEntry.Text)
                                {
                                    tmEntry.Text = dupe.TM.Text;
                                }
                            };

                            var tmLabel = new Label()
                            {
                                Text = "TM: ",
                                FontSize = labelMedium,
                            };

                            grid.Children.Add(nameEntry, 0, 0);
                            grid.Children.Add(tmLabel, 1, 0);
                            grid.Children.Add(tmEntry, 2, 0);
                            stack.Children.Add(grid);
                        }

                        // Order comes from the template lift, not the cycle lift, and may be null;
                        // the ordering step below depends on it.
                        var liftLayout = new LiftLayout() { Stack = stack, Tier = lift.TierNumber, Order = liftModel.Order };
                        liftLayouts.Add(liftLayout);
                    }
                }

                foreach (var lift in day.Tier3Lifts)
                {
                    // Tier 3 lifts are matched against the template day's separate Tier3Lifts
                    // list. They get a name entry only and never join _tmPairs.
                    var liftModel = template.Days[i].Tier3Lifts.FirstOrDefault(l => l.Id == lift.TemplateLiftId);

                    if (liftModel != null)
                    {
                        StackLayout stack = new StackLayout();

                        var nameEntry = new Entry()
                        {
                            Text = lift.Name,
                            FontSize = entryMedium,
                            TextColor = (Color)tierColorConverter.Convert(lift.TierNumber, null, null, null),
                        };

                        nameEntry.TextChanged += async (object o, TextChangedEventArgs e) =>
                        {
                            lift.Name = nameEntry.Text;
                        };

                        stack.Children.Add(nameEntry);
                        var liftLayout = new LiftLayout() { Stack = stack, Tier = lift.TierNumber, Order = liftModel.Order };
                        liftLayouts.Add(liftLayout);
                    }
                }

                // Need to check if lift tier has order - T3's and assistances sometimes don't
                if (liftLayouts.Any(l => l.Order == null))
                {
                    // In this branch rows keep insertion order: main lifts first in day.Lifts
                    // order, then tier 3 lifts in day.Tier3Lifts order.
                    foreach (var liftLayout in liftLayouts)
                    {
                        dayStack.Children.Add(liftLayout.Stack);
                    }
                }
                else
                {
                    // Here every Order is non-null, and rows are grouped by tier 1, 2, then 3,
                    // each sorted by Order. A row whose tier is not 1, 2 or 3 is not added in this
                    // branch.
                    var tier1 = liftLayouts.Where(l => l.Tier == 1).OrderBy(l => l.Order);
                    var tier2 = liftLayouts.Where(l => l.Tier == 2).OrderBy(l => l.Order);
                    var tier3 = liftLayouts.Where(l => l.Tier == 3).OrderBy(l => l.Order);

                    foreach (var liftLayout in tier1)
                    {
                        dayStack.Children.Add(liftLayout.Stack);
                    }

                    foreach (var liftLayout in tier2)
                    {
                        dayStack.Children.Add(liftLayout.Stack);
                    }

                    foreach (var liftLayout in tier3)
                    {
                        dayStack.Children.Add(liftLayout.Stack);
                    }
                }

                // Days are appended in cycle.Days order, and topStack was cleared at the start of
                // BuildUI.
                topStack.Children.Add(dayStack);
            }
        }
    }
}
