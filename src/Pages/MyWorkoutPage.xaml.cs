/*
 * Shows the active cycle's workout for today and saves what the user logs in it. Each time the
 * page appears with no workout loaded, or with one from another cycle, it asks
 * Globals.CycleManager for today's position in the cycle. It then shows the cycle-complete screen,
 * loads the workout, or builds a missed-workout or rest-day screen whose tap handlers load a
 * workout later. The lift grid is built by BuildUI whenever the view model raises
 * CurrentWorkoutChanged with a workout that has no error. Rep and weight edits write straight into
 * the set models and turn the save button red. SaveHistory persists the workout and cycle dates
 * and stores a text summary per Tier 3 lift, with CanSave as the guard shared with the Appearing
 * handler.
 */
using WELNOVO.Core.Model.WorkoutHistory;
using WELNOVO.Core.Model.WorkoutHistory.Tier3;
using WELNOVOMethod.Helpers;
using PrivoLia.Helpers;
using PrivoLia.ObnoxiousCrossPlatformInterfaces;
using PrivoLia.ViewModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrivoLia.Pages
{
    public partial class MyWorkoutPage : MyWorkoutXaml
    {
        public delegate void GenericEventHandler();
        /// <summary>
        /// Raised only through OnCycleChanged, which invokes it only when something has subscribed.
        /// </summary>
        public event GenericEventHandler CycleChanged;

        /// <summary>
        /// Copies of the persisted one-time tip flags, read from AppSettings in the constructor.
        /// Tier3Tip and PlateCalcTip check and set these before writing the setting back.
        /// </summary>
        private bool _hasUsedPlateCalc;
        private bool _hasUsedTier3History;
        private bool _hasSeenAutoSaveTip;

        /// <summary>
        /// Parses weight text with "." as the decimal separator whatever the device culture. With
        /// NumberStyles.AllowDecimalPoint, "82.5" parses to 82.5, but "82,5", a sign or surrounding
        /// spaces fail to parse.
        /// </summary>
        private readonly NumberFormatInfo parseFormat =
                new NumberFormatInfo { NumberDecimalSeparator = "." };

        /// <summary>
        /// Font sizes are copied from UISettings once, when the page is created; later changes to
        /// UISettings don't reach controls built by this instance.
        /// </summary>
        private double
            labelSmall = UISettings.LabelSmall,
            labelMedium = UISettings.LabelMedium,
            labelLarge = UISettings.LabelLarge,
            entryMedium = UISettings.EntryMedium;
        /// <summary>
        /// The unit is fixed when the page is constructed, so changing AppSettings.UsePounds
        /// afterwards leaves this page's weight labels in the old unit.
        /// </summary>
        private string weightUnit = AppSettings.UsePounds ? "lbs" : "kg";

        /// <summary>
        /// Maps a lift's tier number to the colour used for its Tier 1/2 title, TM label and
        /// underline.
        /// </summary>
        private TierToColorConverter tierColorConverter = new TierToColorConverter();

        /// <summary>
        /// CanSave both hides the button when the page appears and acts as the guard in
        /// SaveHistory, which shows the button again at its end while a workout is shown.
        /// </summary>
        public bool CanSave { get; set; } = true;

        #region Setup

        /// <summary>
        /// Wires the page to view-model workout and cycle events and to its own Appearing event,
        /// then copies the persisted tip flags into fields.
        /// </summary>
        public MyWorkoutPage()
        {
            InitializeComponent();

            ViewModel.CurrentWorkoutChanged += ViewModel_CurrentWorkoutChanged;
            ViewModel.CycleCompleted += ViewModel_CycleCompleted;
            Appearing += MyWorkoutPage_Appearing;

            _hasUsedTier3History = AppSettings.HasUsedTier3History;
            _hasSeenAutoSaveTip = AppSettings.HasSeenAutoSaveTip;
            _hasUsedPlateCalc = AppSettings.HasUsedPlateCalc;
        }

        #endregion

        #region UI Reactions

        /// <summary>
        /// Chooses what the page shows. A workout already loaded for the active cycle is left as it
        /// is, keeping any unsaved edits.
        /// </summary>
        private void MyWorkoutPage_Appearing(object sender, EventArgs e)
        {
            // A save still in its 1.5 s "Saved!" phase leaves CanSave false; SaveHistory shows the
            // button again when it ends.
            if (!CanSave)
                SaveButton.IsVisible = false;

            #region Decide if we need to load a new workout or not

            var cycleId = AppSettings.ActiveCycle.Id;
            var templateId = AppSettings.ActiveCycle.TemplateId;

            // Reloads only when nothing is loaded or the active cycle changed since the workout
            // was loaded.
            if (ViewModel.CurrentWorkout == null || ViewModel.CurrentWorkout.CycleId != cycleId)
            {
                var today = Globals.CycleManager.GetTodayWorkout(cycleId);

                // A position with both parts negative is handled as a cycle with no workouts left.
                if (today.Item1 < 0 && today.Item2 < 0)
                {
                    BuildCycleCompleteUI();
                }
                else
                {
                    // Only the date part of the scheduled date is compared with today, giving
                    // three cases: same day, earlier (missed) or later (rest day).
                    var workoutDate = Globals.CycleManager.GetWorkoutDate(cycleId, today.Item1, today.Item2);

                    // Case 1: Today was the next workout
                    if (workoutDate.Date == DateTime.Today)
                    {
                        var workout = Globals.CycleManager.GetWorkout(templateId, cycleId, today.Item1, today.Item2);
                        ViewModel.CurrentWorkout = workout;
                    }
                    // Case 2: User missed workout(s)
                    else if (workoutDate.Date < DateTime.Today)
                    {
                        BuildMissedWorkoutUI(templateId, cycleId, today);
                    }
                    // Case 3: Today is a rest day!
                    else
                    {
                        BuildRestDayUI(templateId, cycleId, today);
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Rebuilds the scroll view from ViewModel.CurrentWorkout: a day heading, then one block
        /// per lift that has at least one set. Lifts without sets get no block at all.
        /// </summary>
        public void BuildUI()
        {
            StackLayout stack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 15 };

            // The heading label and the 1-unit line share one grid cell; the line is aligned to
            // the bottom, so it underlines the label.
            var dayGrid = new Grid();
            var dayLabel = new Label
            {
                FontSize = labelLarge,
                TextColor = AppSettings.PrettyBlueColor,
                Text = ViewModel.DayLabel
            };
            BoxView line = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = AppSettings.PrettyBlueColor,
                VerticalOptions = LayoutOptions.End
            };
            dayGrid.Children.Add(dayLabel);
            dayGrid.Children.Add(line);

            stack.Children.Add(dayGrid);

            List<LiftLayout> layouts = new List<LiftLayout>();

            // Tier 1/2 lifts come from Lifts and get BuildTier12LiftUI; Tier 3 lifts come from
            // Tier3Lifts and get BuildMRSLiftUI.
            foreach (var lift in ViewModel.CurrentWorkout.Lifts)
            {
                if (lift.Sets.Any())
                {
                    var innerStack = BuildTier12LiftUI(lift);

                    var layout = new LiftLayout
                    {
                        Stack = innerStack,
                        Tier = lift.TierNumber,
                        Order = lift.Order
                    };
                    layouts.Add(layout);
                }
            }

            foreach (var lift in ViewModel.CurrentWorkout.Tier3Lifts)
            {
                if (lift.Sets.Any())
                {
                    var innerStack = BuildMRSLiftUI(lift);

                    var layout = new LiftLayout
                    {
                        Stack = innerStack,
                        Tier = lift.TierNumber,
                        Order = lift.Order
                    };
                    layouts.Add(layout);
                }
            }

            // If any lift lacks an Order, blocks keep insertion order: every Lifts entry, then
            // every Tier3Lifts entry. Otherwise they are grouped by tier 1, 2, 3 and sorted by
            // Order inside each tier. Example: (tier 2, order 0), (tier 1, order 1), (tier 1,
            // order 0), (tier 3, order 0) shows tier 1 order 0, tier 1 order 1, tier 2, tier 3. In
            // that branch a layout with a tier other than 1–3 is not added.
            if (layouts.Any(l => !l.Order.HasValue))
            {
                // Backwards compatible
                foreach (var layout in layouts)
                {
                    stack.Children.Add(layout.Stack);
                }
            }
            else
            {
                var l1 = layouts.Where(l => l.Tier == 1).OrderBy(l => l.Order);
                var l2 = layouts.Where(l => l.Tier == 2).OrderBy(l => l.Order);
                var l3 = layouts.Where(l => l.Tier == 3).OrderBy(l => l.Order);

                foreach (var layout in l1)
                {
                    stack.Children.Add(layout.Stack);
                }

                foreach (var layout in l2)
                {
                    stack.Children.Add(layout.Stack);
                }

                foreach (var layout in l3)
                {
                    stack.Children.Add(layout.Stack);
                }
            }

            // The button stays hidden on the missed, rest-day and complete screens; it is shown
            // only here, once a workout grid exists, and in the rest-day tap handler.
            SaveButton.IsVisible = true;

            // Replaces whatever screen the scroll view held before.
            svWorkout.Content = stack;
        }

        /// <summary>
        /// Builds the missed-workout screen from the first overdue position, which the caller
        /// passes as today.
        /// </summary>
        public void BuildMissedWorkoutUI(Guid currentTemplateId, Guid currentCycleId, Tuple<int, int> today)
        {
            // Shut down the save button
            SaveButton.IsVisible = false;

            // Find out which day(s) the user missed
            List<Tuple<int, int>> missedWorkouts = new List<Tuple<int, int>>();

            // The starting position is already known to be in the past, so it is counted before
            // the loop looks further.
            missedWorkouts.Add(today);

            // Walks forward through the cycle and counts each position dated before today. The
            // walk stops at the first position dated today or later, or when Item1 turns negative.
            // Example: positions dated two days ago, yesterday and tomorrow give 2 missed workouts
            // and leave today at tomorrow's position.
            while (true)
            {
                today = Globals.CycleManager.GetNextWorkoutDay(currentTemplateId, today.Item2, today.Item1);
                var todaysDate = Globals.CycleManager.GetWorkoutDate(currentCycleId, today.Item1, today.Item2);

                if (todaysDate >= DateTime.Today || today.Item1 < 0)
                    break;
                else
                    missedWorkouts.Add(today);
            }

            // Either the first position on or after today, or a negative position once the cycle
            // has run out. The tap handlers below capture it.
            var actualToday = today;

            // Clear the workout out, so it will try to refresh when they navigate back to the tab
            ViewModel.CurrentWorkout = null;

            // Create the UI
            var missedWorkoutsLabel = new Label
            {
                Text = $"You've missed {missedWorkouts.Count} workout(s)" + (actualToday.Item1 < 0 ? " and passed the end of this Cycle" : "") + ". What would you like to do?",
                HorizontalOptions = LayoutOptions.Center,
                FontSize = UISettings.LabelLarge
            };

            var pickupLabel = new Label
            {
                Text = $"Pick up where I left off",
                TextColor = AppSettings.PrettyBlueColor,
                FontSize = UISettings.LabelLarge,
                HorizontalOptions = LayoutOptions.Center
            };

            var orLabel = new Label
            {
                Text = $"or",
                FontSize = UISettings.LabelLarge,
                HorizontalOptions = LayoutOptions.Center
            };

            var skipLabel = new Label
            {
                Text = actualToday.Item1 >= 0 ? "Skip the workouts I missed" : "Complete this Cycle",
                TextColor = AppSettings.PrettyBlueColor,
                FontSize = UISettings.LabelLarge,
                HorizontalOptions = LayoutOptions.Center
            };

            var pickupTapGestureRecognizer = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            // Loads only the earliest missed workout and redates it to today. Its save then counts
            // as today's, and OnSaveClicked does not warn about an earlier date.
            pickupTapGestureRecognizer.Tapped += (s, a) =>
            {
                var missedWorkout = missedWorkouts[0];
                var workout = Globals.CycleManager.GetWorkout(currentTemplateId, currentCycleId, missedWorkout.Item1, missedWorkout.Item2);
                workout.Date = DateTime.Today;
                ViewModel.CurrentWorkout = workout;
            };
            pickupLabel.GestureRecognizers.Add(pickupTapGestureRecognizer);

            var skipTapGestureRecognizer = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            // Loads the first position on or after today and keeps its scheduled date, so the
            // missed ones are left unlogged.
            skipTapGestureRecognizer.Tapped += (s, a) =>
            {
                var workout = Globals.CycleManager.GetWorkout(currentTemplateId, currentCycleId, actualToday.Item1, actualToday.Item2);
                ViewModel.CurrentWorkout = workout;
            };

            var completeTapGestureRecognizer = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            // Used when the walk ran past the cycle's end: saves the cycle as completed on today's
            // date and shows the completion screen.
            completeTapGestureRecognizer.Tapped += (s, a) =>
            {
                var cycle = Globals.CycleManager.GetCycleById(currentCycleId);

                // Mark the cycle as complete
                cycle.LastDay = DateTime.Today;
                cycle.IsCompleted = true;

                Globals.DataManager.SaveCycle(cycle);

                BuildCycleCompleteUI();
            };

            // Exactly one of the skip and complete handlers is attached, matching the skipLabel
            // text chosen above.
            if (actualToday.Item1 >= 0)
                skipLabel.GestureRecognizers.Add(skipTapGestureRecognizer);
            else
                skipLabel.GestureRecognizers.Add(completeTapGestureRecognizer);

            var descStack = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Spacing = 25 };
            descStack.Children.Add(missedWorkoutsLabel);
            descStack.Children.Add(pickupLabel);
            descStack.Children.Add(orLabel);
            descStack.Children.Add(skipLabel);

            svWorkout.Content = descStack;
        }

        /// <summary>
        /// Shows a rest day when the next scheduled workout falls after today. The tap loads that
        /// workout early, redated to today.
        /// </summary>
        public void BuildRestDayUI(Guid currentTemplateId, Guid currentCycleId, Tuple<int, int> today)
        {
            // Shut down the save button
            SaveButton.IsVisible = false;

            // Clear the workout out, so it will try to refresh when they navigate back to the tab
            ViewModel.CurrentWorkout = null;

            var restDayLabel = new Label
            {
                Text = $"Today is a rest day!",
                HorizontalOptions = LayoutOptions.Center,
                FontSize = UISettings.LabelLarge
            };

            var skipLabel = new Label
            {
                Text = $"Skip to my next workout",
                TextColor = AppSettings.PrettyBlueColor,
                FontSize = UISettings.LabelLarge,
                HorizontalOptions = LayoutOptions.Center
            };

            var tapGestureRecognizer = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };

            tapGestureRecognizer.Tapped += (s, a) =>
            {
                var workout = Globals.CycleManager.GetWorkout(currentTemplateId, currentCycleId, today.Item1, today.Item2);
                workout.Date = DateTime.Today;
                ViewModel.CurrentWorkout = workout;

                // The view model's workout is set first, so the button appears even when the
                // rest-day screen is still shown.
                SaveButton.IsVisible = true;
            };

            skipLabel.GestureRecognizers.Add(tapGestureRecognizer);

            var stack = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Spacing = 20 };
            stack.Children.Add(restDayLabel);
            stack.Children.Add(skipLabel);

            svWorkout.Content = stack;

            // Keep the save button shutdown
            SaveButton.IsVisible = false;
        }

        /// <summary>
        /// Shows that the cycle has ended; the tap pushes the cycle editor's source page so a new
        /// cycle can be set up.
        /// </summary>
        public void BuildCycleCompleteUI()
        {
            // Shut down the save button
            SaveButton.IsVisible = false;

            // Clear the workout out, so it will try to refresh when they navigate back to the tab
            ViewModel.CurrentWorkout = null;

            var restDayLabel = new Label
            {
                Text = $"Your current Cycle is complete!",
                HorizontalOptions = LayoutOptions.Center,
                FontSize = UISettings.LabelLarge
            };

            var skipLabel = new Label
            {
                Text = $"Tap to create a new Cycle",
                TextColor = AppSettings.PrettyBlueColor,
                FontSize = UISettings.LabelLarge,
                HorizontalOptions = LayoutOptions.Center
            };

            var tapGestureRecognizer = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };

            tapGestureRecognizer.Tapped += async (s, a) =>
            {
                // The push is awaited inside an async lambda, so the tap handler returns before
                // navigation completes.
                var editorPage = new CycleEditor.ChooseSourcePage
                {
                    Title = "Cycle Editor"
                };
                await Navigation.PushAsync(editorPage);
            };

            skipLabel.GestureRecognizers.Add(tapGestureRecognizer);

            var stack = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Spacing = 20 };
            stack.Children.Add(restDayLabel);
            stack.Children.Add(skipLabel);

            svWorkout.Content = stack;

            // Keep the save button shutdown
            SaveButton.IsVisible = false;
        }

        /// <summary>
        /// Builds one Tier 1/2 lift block: a title row with the name, the first set's training max
        /// and an underline, then one grid row per set. lift.Sets.First() needs at least one set,
        /// which BuildUI ensures by skipping lifts without sets.
        /// </summary>
        private StackLayout BuildTier12LiftUI(LiftHistoryModel lift)
        {
            var color = (Xamarin.Forms.Color)tierColorConverter.Convert(lift.TierNumber, null, null, null);

            var outerStack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 10 };
            Grid titleGrid = new Grid();
            outerStack.Children.Add(titleGrid);

            Label titleLabel = new Label { FontSize = labelLarge, Text = lift.Name, TextColor = color };
            string tmText = string.Format("TM: {0}", lift.Sets.First().TrainingMax);
            Label tmLabel = new Label { FontSize = labelLarge, Text = tmText, TextColor = color, HorizontalOptions = LayoutOptions.End };
            BoxView spacer = new BoxView { HeightRequest = 1, BackgroundColor = color, VerticalOptions = LayoutOptions.End };

            titleGrid.Children.Add(titleLabel);
            titleGrid.Children.Add(tmLabel);
            titleGrid.Children.Add(spacer);

            // Columns 0, 2 and 4 are 15-unit gutters, 6 is a star filler that pushes the percent
            // column to the right edge, and weight, reps, goal and percent use columns 1, 3, 5 and
            // 7. Row 0 holds the headers, so set n sits in row n + 1.
            Grid grid = new Grid { BindingContext = lift };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 15 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 15 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 15 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            int weightCol = 1;
            int repsCol = 3;
            int goalCol = 5;
            int percentCol = 7;

            outerStack.Children.Add(grid);

            // One header row plus one auto-height row per set.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            foreach (var set in lift.Sets)
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            for (int rowNum = 0; rowNum < lift.Sets.Count; rowNum++)
            {
                var set = lift.Sets[rowNum];
                // Assigned near the end of this iteration for weighted lifts only. The unfocus
                // handler reads the variable when it runs, so it then sees that label.
                Label percentLabel = null;

                // Body-weight lifts show "BW" instead of a number and ignore long presses, so
                // their weight can't be edited here.
                string weight = lift.IsBodyWeight ? "BW" : $"{set.Weight} {weightUnit}";
                // The label and the hidden entry occupy the same cell. A long press swaps to the
                // entry, and losing focus swaps back.
                LongPressLabel weightLabel = new LongPressLabel { FontSize = labelMedium, BindingContext = set, Text = weight, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End };
                Entry weightEntry = new Entry { FontSize = entryMedium, BindingContext = set, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End, IsVisible = false, Keyboard = Keyboard.Numeric };

                weightLabel.LongPress += () =>
                {
                    if (lift.IsBodyWeight)
                        return;

                    weightLabel.IsVisible = false;
                    // The current weight is shown only as a placeholder, so leaving the box empty
                    // keeps the weight unchanged.
                    weightEntry.Text = "";
                    weightEntry.Placeholder = set.Weight.ToString();
                    weightEntry.IsVisible = true;
                    weightEntry.Focus();
                };

                // Passes the label as sender, because OnWeightLabelTapped reads the set from the
                // label's BindingContext.
                weightLabel.Click += () =>
                {
                    OnWeightLabelTapped(weightLabel, null);
                };

                // Empty text changes nothing. A parsed value that differs replaces the weight and
                // recomputes the percent of training max, for example 100 with TM 135 gives
                // Math.Round(74.07…, 1) = 74.1. Text that won't parse sets the weight to 0 and
                // shows "ERR". The save button is marked red in every case, even when nothing
                // changed.
                weightEntry.Unfocused += async (sender, e) =>
                {
                    // set
                    if (!string.IsNullOrEmpty(weightEntry.Text))
                    {
                        double newVal;
                        if (double.TryParse(weightEntry.Text, NumberStyles.AllowDecimalPoint, parseFormat, out newVal))
                        {
                            if (newVal != set.Weight)
                            {
                                set.Weight = newVal;
                                weightLabel.Text = $"{set.Weight} {weightUnit}";

                                if (percentLabel != null)
                                {
                                    set.Percentage = Math.Round((set.Weight / set.TrainingMax) * 100, 1);
                                    percentLabel.Text = set.PercentInfo;
                                }
                            }
                        }
                        else
                        {
                            set.Weight = 0;
                            weightLabel.Text = $"ERR";
                        }
                    }

                    weightLabel.IsVisible = true;
                    weightEntry.IsVisible = false;

                    SaveButton.Text = "*Save*";
                    SaveButton.TextColor = Color.Red;
                };

                // A set with no reps logged starts with an empty rep box.
                var reps = set.Reps.HasValue ? set.Reps.ToString() : "";
                Entry repEntry = new Entry { Text = reps, Keyboard = Keyboard.Numeric, FontSize = entryMedium, WidthRequest = 45, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start };

                // Any integer marks the set completed and may show the plate-calculator tip.
                // Clearing the box or typing a non-number clears the reps and completion. The
                // handler is attached after Text is first set, so loading existing reps does not
                // fire it.
                repEntry.TextChanged += async (sender, e) =>
                {
                    int val;

                    if (int.TryParse(repEntry.Text, out val))
                    {
                        set.Reps = val;
                        set.IsCompleted = true;

                        PlateCalcTip();
                    }
                    else
                    {
                        set.Reps = null;
                        set.IsCompleted = false;
                    }
                    SaveButton.Text = "*Save*";
                    SaveButton.TextColor = Color.Red;
                };

                // Goal text is the target reps, plus "+" for an AMRAP set, for example "5+ ".
                var amrap = set.IsAMRAP ? "+" : "";
                string target = $"{set.TargetReps}{amrap} ";
                Label starterLabel = new Label { FontSize = labelMedium, Text = target, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };

                // Fills the goal cell behind the target label in the page colour, which makes the
                // whole cell tappable.
                BoxView spacerBox = new BoxView
                {
                    BackgroundColor = BackgroundColor,
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.Fill
                };

                var starterTapGR = new TapGestureRecognizer
                {
                    NumberOfTapsRequired = 1
                };

                // Copies the target reps into the rep box, which fires its TextChanged handler, so
                // one tap logs the set as done at the goal.
                starterTapGR.Tapped += async (sender, e) =>
                {
                    repEntry.Text = set.TargetReps.ToString();
                };
                starterLabel.GestureRecognizers.Add(starterTapGR);
                spacerBox.GestureRecognizers.Add(starterTapGR);


                grid.Children.Add(weightLabel, weightCol, rowNum + 1);
                grid.Children.Add(weightEntry, weightCol, rowNum + 1);
                grid.Children.Add(repEntry, repsCol, rowNum + 1);
                grid.Children.Add(spacerBox, goalCol, rowNum + 1);
                grid.Children.Add(starterLabel, goalCol, rowNum + 1);

                // Only weighted lifts get the percent column, so percentLabel stays null for
                // body-weight lifts and the unfocus handler skips the recalculation.
                if (!lift.IsBodyWeight)
                {
                    percentLabel = new Label { FontSize = labelMedium, Text = set.PercentInfo, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End };
                    weightEntry.BindingContext = percentLabel;
                    grid.Children.Add(percentLabel, percentCol, rowNum + 1);
                }
            }

            // Headers are added after the set rows and go into row 0, which was reserved before
            // the loop.
            Label weightHeader = new Label { FontSize = labelMedium, FontAttributes = FontAttributes.Bold, Text = "Weight", HorizontalOptions = LayoutOptions.End };
            Label repHeader = new Label { FontSize = labelMedium, FontAttributes = FontAttributes.Bold, Text = "Reps", HorizontalOptions = LayoutOptions.Start };
            Label goalHeader = new Label { FontSize = labelMedium, FontAttributes = FontAttributes.Bold, Text = "Goal", HorizontalOptions = LayoutOptions.Start };
            Label percentHeader = new Label { FontSize = labelMedium, FontAttributes = FontAttributes.Bold, Text = "% of TM", HorizontalOptions = LayoutOptions.End };

            grid.Children.Add(weightHeader, weightCol, 0);
            grid.Children.Add(repHeader, repsCol, 0);
            grid.Children.Add(goalHeader, goalCol, 0);
            grid.Children.Add(percentHeader, percentCol, 0);


            return outerStack;
        }

        /// <summary>
        /// Builds one Tier 3 (MRS) lift block, in which the user types both weight and reps for
        /// each set. Any tier number other than 1 or 2 gets the Tier 3 colour.
        /// </summary>
        private StackLayout BuildMRSLiftUI(Tier3LiftHistoryModel lift)
        {
            var color = lift.TierNumber == 1 ? AppSettings.Tier1Color :
                        lift.TierNumber == 2 ? AppSettings.Tier2Color :
                                               AppSettings.Tier3Color;

            var outerStack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 10 };
            Grid titleGrid = new Grid();
            outerStack.Children.Add(titleGrid);

            Label titleLabel = new Label { FontSize = labelLarge, Text = lift.Name, TextColor = color };
            BoxView spacer = new BoxView { HeightRequest = 1, BackgroundColor = color, VerticalOptions = LayoutOptions.End };
            Label mrsLabel = new Label
            {
                FontSize = labelLarge,
                Text = "(MRS)",
                TextColor = color,
                HorizontalOptions = LayoutOptions.End
            };

            titleGrid.Children.Add(titleLabel);
            titleGrid.Children.Add(spacer);
            titleGrid.Children.Add(mrsLabel);

            var tapGestureRecognizer = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };

            // Shows the summary that SaveHistory stored under this lift's name.
            tapGestureRecognizer.Tapped += (sender, e) =>
            {
                PopLastTier3(lift.Name);
            };

            Label viewLabel = new Label
            {
                FontSize = labelMedium,
                Text = "View Last Workout",
                TextColor = AppSettings.PrettyBlueColor,
                HorizontalOptions = LayoutOptions.Start
            };
            viewLabel.GestureRecognizers.Add(tapGestureRecognizer);

            outerStack.Children.Add(viewLabel);

            // The weight column has a fixed width of 85 because it holds an Entry here rather than
            // a label. The goal column's star width takes the remaining space, and there is no
            // percent column.
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 15 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 85 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 15 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 15 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            int weightCol = 1;
            int repsCol = 3;
            int goalCol = 5;

            outerStack.Children.Add(grid);

            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            foreach (var set in lift.Sets)
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // This lift's weight boxes in set order, used to copy a typed weight down to the sets
            // below it. Body-weight lifts add none.
            List<Entry> weightBoxes = new List<Entry>();

            for (int rowNum = 0; rowNum < lift.Sets.Count; rowNum++)
            {
                var set = lift.Sets[rowNum];

                var reps = set.Reps.HasValue ? set.Reps.ToString() : "";
                Entry repEntry = new Entry { Text = reps, Keyboard = Keyboard.Numeric, Placeholder = "?", FontSize = entryMedium, VerticalOptions = LayoutOptions.Center };

                // Reps alone don't complete a set; it needs a weight too. Clearing the reps always
                // clears completion.
                repEntry.TextChanged += async (sender, e) =>
                {
                    int val;

                    if (int.TryParse(repEntry.Text, out val))
                    {
                        set.Reps = val;

                        if (set.Weight.HasValue)
                        {
                            Tier3Tip();
                            set.IsCompleted = true;
                        }
                    }
                    else
                    {
                        set.Reps = null;
                        set.IsCompleted = false;
                    }
                    SaveButton.Text = "*Save*";
                    SaveButton.TextColor = Color.Red;
                };

                // The set's RepInfo text is shown under the Goal header, or nothing when it is
                // null.
                var add = set.RepInfo ?? "";
                Label repAddLabel = new Label
                {
                    Text = add,
                    FontSize = labelSmall,
                    VerticalOptions = LayoutOptions.Center
                };

                // Body-weight sets get a fixed "BW" label instead of a weight box, so their Weight
                // is never set from this screen.
                if (lift.IsBodyWeight)
                {
                    Label weightStarter = new Label { Text = "BW", FontSize = labelMedium, VerticalOptions = LayoutOptions.Center };
                    grid.Children.Add(weightStarter, weightCol, rowNum + 1);
                }
                else
                {
                    var weight = set.Weight.HasValue ? set.Weight.ToString() : "";
                    Entry weightEntry = new Entry { Text = weight, Keyboard = Keyboard.Numeric, Placeholder = "???", FontSize = entryMedium, VerticalOptions = LayoutOptions.Center };

                    weightBoxes.Add(weightEntry);

                    // A parsed weight is stored and copied into every later box of this lift. Each
                    // box whose text changes runs this handler too, so its set's Weight is updated
                    // as well. Example: typing 50 into the first of three boxes sets all three
                    // sets to 50, while typing into the second changes only sets two and three.
                    // Text that won't parse clears this set's weight and completion and copies
                    // nothing.
                    weightEntry.TextChanged += async (sender, e) =>
                    {
                        double val;

                        if (double.TryParse(weightEntry.Text, NumberStyles.AllowDecimalPoint, parseFormat, out val))
                        {
                            set.Weight = val;

                            // Update all subsequent boxes, in the "." format that the parse above reads
                            for (int i = weightBoxes.IndexOf(weightEntry) + 1; i < weightBoxes.Count; i++)
                                weightBoxes[i].Text = val.ToString(parseFormat);

                            if (set.Reps.HasValue)
                            {
                                Tier3Tip();
                                set.IsCompleted = true;
                            }
                        }
                        else
                        {
                            set.Weight = null;
                            set.IsCompleted = false;
                        }
                        SaveButton.Text = "*Save*";
                        SaveButton.TextColor = Color.Red;
                    };

                    grid.Children.Add(weightEntry, weightCol, rowNum + 1);
                }
                grid.Children.Add(repEntry, repsCol, rowNum + 1);
                grid.Children.Add(repAddLabel, goalCol, rowNum + 1);
            }

            Label weightHeader = new Label { FontSize = labelMedium, FontAttributes = FontAttributes.Bold, Text = "Weight", HorizontalOptions = LayoutOptions.Start };
            Label repHeader = new Label { FontSize = labelMedium, FontAttributes = FontAttributes.Bold, Text = "Reps", HorizontalOptions = LayoutOptions.Start };
            Label goalHeader = new Label { FontSize = labelMedium, FontAttributes = FontAttributes.Bold, Text = "Goal", HorizontalOptions = LayoutOptions.Start };

            grid.Children.Add(weightHeader, weightCol, 0);
            grid.Children.Add(repHeader, repsCol, 0);
            grid.Children.Add(goalHeader, goalCol, 0);

            return outerStack;
        }
        #endregion

        #region Events

        /// <summary>
        /// Handles a new workout being loaded in the view model by re-building the UI
        /// </summary>
        private void ViewModel_CurrentWorkoutChanged()
        {
            // The view model will still get notified of a new workout if there was an error,
            // this will prevent us from attempting to set up the UI for this error workout
            if (ViewModel.CurrentWorkout == null)
                return;

            // Any non-empty Error leaves the current content on screen and builds no grid.
            if (string.IsNullOrEmpty(ViewModel.CurrentWorkout.Error))
            {
                BuildUI();
            }
        }

        /// <summary>
        /// Only shows a notice; the page's content is left as it is.
        /// </summary>
        private async void ViewModel_CycleCompleted()
        {
            await DisplayAlert("Cycle Completed", "You have completed your current Cycle.", "OK");
        }

        private void OnCycleChanged()
        {
            if (CycleChanged != null)
                CycleChanged();
        }

        /// <summary>
        /// Shows the plate breakdown for the tapped set's weight. The sender must be a Label whose
        /// BindingContext is a SetHistoryModel, as BuildTier12LiftUI sets it.
        /// </summary>
        public async void OnWeightLabelTapped(object sender, EventArgs e)
        {
            var weightLabel = (Label)sender;

            var set = (SetHistoryModel)weightLabel.BindingContext;

            var plates = WeightMath.PlatesToUse(set.Weight, 0);
            await DisplayAlert("Plates to use (per side):", plates, "THANKS MATH");
        }

        /// <summary>
        /// Uses the tapped label's text as the lift name. It must match the name the summary was
        /// stored under in SaveHistory.
        /// </summary>
        public async void OnTier3DoubleTapped(object sender, EventArgs e)
        {
            if (sender is Label)
            {
                var name = (sender as Label).Text;
                PopLastTier3(name);
            }
        }

        /// <summary>
        /// Summaries are keyed by lift name alone, so lifts with the same name share one entry. A
        /// null or empty result shows the fallback message.
        /// </summary>
        public async void PopLastTier3(string name)
        {
            var log = Globals.CycleManager.GetLastT3Workout(name);
            var msg = string.IsNullOrEmpty(log) ? "No historical MRS data was found for this lift." : log;

            await DisplayAlert("", msg, "OK");
        }

        /// <summary>
        /// The tip shows at most once. The flag in memory is set as the alert shows, so the calls
        /// of one weight edit that fills several boxes show it once; the one in settings is only
        /// set after the alert is dismissed.
        /// </summary>
        public async void Tier3Tip()
        {
            if (!_hasUsedTier3History)
            {
                _hasUsedTier3History = true;
                await DisplayAlert("Pro Tip", "Did you know?\r\n\r\nDouble-tapping on the name of any Max Rep Set lift will pop up its stats from your last workout.", "Thanks Bro!");
                AppSettings.HasUsedTier3History = true;
            }
        }

        /// <summary>
        /// Shows the plate-calculator tip the first time a rep count is entered. The flags are set
        /// after the alert is dismissed.
        /// </summary>
        public async void PlateCalcTip()
        {
            if (!_hasUsedPlateCalc)
            {
                await DisplayAlert("Pro Tip", "Did you know?\r\n\r\nTapping on the weight will pop up how many plates to load on the bar.", "Thanks Bro!");
                _hasUsedPlateCalc = true;
                AppSettings.HasUsedPlateCalc = true;
            }
        }

        public async void OnSaveClicked(object sender, EventArgs e)
        {
            // Prompt users who are trying to save a previous day's workout.
            var date = ViewModel.CurrentWorkout?.Date?.Date;
            // A null workout or date makes the lifted comparison false, so no prompt is shown. A
            // workout dated yesterday prompts, and Cancel stops the save.
            if (date < DateTime.Today)
            {
                var result = await DisplayAlert("Warning!", "You are saving a previous workout day. Are you sure you want to over-write the existing workout?", "Yes", "Cancel");
                if (!result)
                    return;
            }

            SaveHistory();
        }

        private async void SaveHistory()
        {
            // CanSave blocks a second save while one is running, including during the 1.5 s
            // "Saved!" display. If the page appears while it is false, the button is hidden until
            // the save ends.
            if (!CanSave)
                return;

            // Cleared before any work so that a second tap during the save or the delay below
            // returns immediately.
            CanSave = false;

            #region Save the changes

            // Get this workout out and set the date and save
            var currentWorkout = ViewModel.CurrentWorkout;

            // A workout that never received a date is saved as today's.
            if (!currentWorkout.Date.HasValue)
                currentWorkout.Date = DateTime.Today;

            if (currentWorkout.Started.HasValue)
                currentWorkout.LastSave = DateTime.Now; // Stamp this to determine whether or not we've lost changes

            // The workout is saved before the cycle checks, so it is persisted even if a later
            // step fails.
            Globals.DataManager.SaveWorkout(currentWorkout);

            // The last cycle week and day are recorded only for workouts dated today, so saving an
            // earlier workout leaves them unchanged.
            if (currentWorkout.Date?.Date == DateTime.Today)
            {
                AppSettings.LastWorkoutCycleWeek = currentWorkout.CycleWeek;
                AppSettings.LastWorkoutCycleDay = currentWorkout.CycleDay;
            }

            var cycle = Globals.CycleManager.GetCycleById(ViewModel.CurrentWorkout.CycleId);

            // Week 0, day 0 is the first workout in the cycle. FirstDay is set only once, so
            // saving that workout again keeps the original date.
            if (currentWorkout.CycleDay == 0 && currentWorkout.CycleWeek == 0)
            {
                if (!cycle.FirstDay.HasValue)
                {
                    // They're logging their first workout in this cycle
                    cycle.FirstDay = DateTime.Today;
                    Globals.DataManager.SaveCycle(cycle);
                }
            }

            // The last workout is the final day of the final week: for 4 weeks of 3 days that is
            // week 3, day 2. LastDay is set only once, when the cycle is also marked completed.
            if (currentWorkout.CycleDay == cycle.DayCount -1 && currentWorkout.CycleWeek == cycle.WeekCount - 1)
            {
                if (!cycle.LastDay.HasValue)
                {
                    // Cycle is completed
                    cycle.LastDay = DateTime.Today;
                    cycle.IsCompleted = true;

                    Globals.DataManager.SaveCycle(cycle);
                }
            }

            #region MRS management

            foreach (var t3 in currentWorkout.Tier3Lifts)
            {
                // A lift is summarised only when every one of its sets has both reps and weight. A
                // lift with no sets passes this check and stores only the heading.
                if (t3.Sets.Any(s => !s.Reps.HasValue || !s.Weight.HasValue))
                    continue;

                StringBuilder last = new StringBuilder();
                // The heading carries the workout's date as month/day.
                last.AppendLine($"Last MRS workout for {t3.Name} ({currentWorkout.Date?.ToString("MM/dd")}):");
                last.AppendLine();

                foreach (var set in t3.Sets)
                {
                    // One line per set, weight then reps, for example "50 x 12".
                    last.AppendLine($"{set.Weight} x {set.Reps}");
                }

                Globals.CycleManager.SetLastT3Workout(t3.Name, last.ToString());
            }
            #endregion

            #endregion

            #region Animation

            // Shows "Saved!" for 1.5 s, then restores "Save". The text colour stays white, which
            // clears the red left by earlier edits.
            SaveButton.Text = "Saved!";
            SaveButton.TextColor = Color.White;
            await Task.Delay(1500);

            SaveButton.Text = "Save";

            #endregion

            CanSave = true;
            // The button is shown again only if a workout is still loaded. A screen built during
            // the delay may have cleared the workout, and then the button stays hidden.
            SaveButton.IsVisible = ViewModel.CurrentWorkout != null;
        }

        #endregion
    }
}
