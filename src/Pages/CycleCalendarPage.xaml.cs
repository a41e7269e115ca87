/*
 * Shows the active training cycle as a calendar of weeks and a preview of the selected day's
 * workout. BuildUI reads the active cycle and its logged history, works out which cycle slot (day,
 * week) falls on each date, and fills a seven-column grid of colored boxes whose BindingContext
 * carries that slot. Tapping a box, or building the grid when today is in it, passes the slot to
 * SetDayPreview, which fetches that workout and lists its lifts. SetDayPreview queries with the
 * cycle and template ids that BuildUI stores, and its View Workout link opens the workout page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELNOVO.Core.Model.Cycle;
using WELNOVO.Core.Model.WorkoutHistory;
using PrivoLia.Helpers;
using PrivoLia.Pages.Menu;
using Xamarin.Forms;

namespace PrivoLia.Pages {
	public partial class CycleCalendarPage :ContentPage {
		/// <summary>
		/// Set by BuildUI from the active cycle and used by SetDayPreview for every workout lookup;
		/// they keep their default value when there is no active cycle.
		/// </summary>
		private Guid _displayedCycle;
		private Guid _displayedTemplate;
		public CycleCalendarPage() {
			InitializeComponent();
			BuildUI();
		}

		/// <summary>
		/// Builds the whole calendar; with no active cycle it returns at once and leaves the scroll
		/// view empty.
		/// </summary>
		private void BuildUI() {
			var smallLabel = UISettings.LabelSmall;
			var cycle = AppSettings.ActiveCycle;
			if (cycle == null) {
				return;
			}
			_displayedCycle = cycle.Id;
			_displayedTemplate = cycle.TemplateId;
			// Sorted by date so First and Last give the earliest and latest logged workouts.
			var cycleHistory = Globals.CycleManager.GetCycleHistory(cycle.Id).OrderBy(c => c.Date).ToList();
			var stack = new StackLayout {Orientation = StackOrientation.Vertical, Spacing = 10};
			stack.Children.Add(new Label {
				Text = cycle.Name,
				FontSize = UISettings.LabelLarge,
				TextColor = AppSettings.PrettyBlueColor,
				HorizontalOptions = LayoutOptions.Center
			});
			var grid = new Grid();
			grid.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}); //Sunday
			grid.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}); //Monday
			grid.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}); //Tuesday
			grid.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}); //Wednesday
			grid.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}); //Thursday
			grid.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}); //Friday
			grid.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}); //Saturday

			grid.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto}); //Header Row

			// The calendar starts at the first logged workout, or today when nothing has been
			// logged yet.
			var cycleStart = cycleHistory.Any()
				? cycleHistory.First().Date.Value
				: DateTime.Today;
			// Counts the slots not yet logged, e.g. WeekCount 3, DayCount 4 and 2 logged entries
			// give (2*7 + 4 - 1) - 2 = 15 days added after the latest logged date (or today).
			var daysRemaining = ((cycle.WeekCount - 1) * 7 + cycle.DayCount - 1) - cycleHistory.Count;
			var cycleEnd = (cycleHistory.Any()
				? cycleHistory.Last().Date.Value
				: DateTime.Today).AddDays(daysRemaining);

			//Go Back To Sunday
			var diff = (int)cycleStart.DayOfWeek - (int)DayOfWeek.Sunday;
			if (diff < 0) diff += 7;
			// E.g. a Wednesday start gives diff 3, so the first cell is the Sunday three days
			// earlier and every grid row runs Sunday to Saturday.
			var minCalDate = cycleStart.AddDays(-1 * diff).Date;

			//Go Forward to Saturday
			diff = (int)cycleEnd.DayOfWeek - (int)DayOfWeek.Saturday;
			if (diff > 0) diff += 7;
			// diff is the weekday minus Saturday, so it is zero or negative; e.g. a Thursday end
			// gives -2 and the last cell moves forward two days to Saturday.
			var maxCalDate = cycleEnd.AddDays(-1 * diff).Date;

			//Add Header Labels
			for (var i = 0; i < 7; i++) {
				// Because minCalDate is a Sunday, these seven dates yield the header abbreviations
				// "Sun" through "Sat" in column order.
				var currDate = minCalDate.AddDays(i);
				grid.Children.Add(new Label {
					Text = currDate.DayOfWeek.ToString().Substring(0, 3),
					FontSize = smallLabel,
					HorizontalOptions = LayoutOptions.Center
				}, i, 0); //Col
			}

			var tapGestureRecognizer = new TapGestureRecognizer {
				NumberOfTapsRequired = 1
			};
			// One recognizer instance is shared by every day box; the handler tells them apart
			// through the sender.
			tapGestureRecognizer.Tapped += SingleTap_Tapped;
			var cycleDay = 0;
			var cycleWeek = 0;
			// Each tuple holds (cycle day, cycle week), both zero-based; logged slots are keyed by
			// their logged date, the rest by a projected date.
			var historyDict = new Dictionary<DateTime, Tuple<int, int>>();
			var unCompletedDict = new Dictionary<DateTime, Tuple<int, int>>();

			var lastWorkout = cycleHistory.LastOrDefault();


			//Determine cycle day/week of each entry, and descide if it was completed
			do {
				// Walks every slot week by week, e.g. DayCount 3 gives (0,0), (1,0), (2,0), (0,1)
				// and so on; being a do-while, it runs once even when WeekCount is 0.
				var workoutHistory = cycleHistory.FirstOrDefault(h => h.CycleDay == cycleDay && h.CycleWeek == cycleWeek);
				if (workoutHistory != null) {
					// Two workouts logged on one date keep the later slot.
					historyDict[workoutHistory.Date.Value] = new Tuple<int, int>(workoutHistory.CycleDay, workoutHistory.CycleWeek);
				}
				else {
					// Slots with no history get the date the cycle manager projects from the
					// latest logged workout, which is null when nothing is logged.
					var workoutDate = Globals.CycleManager.GetWorkoutDate(lastWorkout, cycleDay, cycleWeek);
					unCompletedDict.Add(workoutDate, new Tuple<int, int>(cycleDay, cycleWeek));
				}

				if (++cycleDay >= cycle.DayCount) {
					cycleDay = 0;
					cycleWeek++;
				}
			} while (cycleWeek < cycle.WeekCount);


			//Go through date range and set calendar items
			var col = 0;
			var row = 0;
			// Each date in the padded range becomes one cell; the tuple found for it, if any,
			// becomes the box's BindingContext for the tap handler.
			for (var calCurDate = minCalDate.Date; calCurDate <= maxCalDate; calCurDate = calCurDate.AddDays(1)) {
				var currDateBox = new BoxView {
					BackgroundColor = AppSettings.PrettyBlueColor
				}; //Default to Blue
				currDateBox.GestureRecognizers.Add(tapGestureRecognizer);

				if (historyDict.ContainsKey(calCurDate)) {
					var data = historyDict[calCurDate];
					currDateBox.BindingContext = data;
					currDateBox.BackgroundColor = AppSettings.PrettyGreenColor; //Green
				}
				else if (unCompletedDict.ContainsKey(calCurDate)) {
					var data = unCompletedDict[calCurDate];
					currDateBox.BindingContext = data;
					// Unlogged slots before today turn red, later ones keep the default blue.
					if (calCurDate < DateTime.Today) {
						currDateBox.BackgroundColor = Color.FromRgb(255, 105, 105); //#FF6969 => In The Past; 
					}
				}
				else {
					// Gray boxes keep a null BindingContext, so tapping them shows the rest-day
					// preview.
					currDateBox.BackgroundColor = Color.Gray; //Outside Of The Cycle
				}

				if (calCurDate == DateTime.Today) {
					// Preloads today's preview; when today is not a cycle slot the null context
					// shows "Rest Day".
					SetDayPreview(currDateBox.BindingContext as Tuple<int, int>);
				}


				var dateLabel = new Label {
					Text = calCurDate.ToString("M/d"),
					FontAttributes = FontAttributes.Bold,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Center
				};

				// Box and date label share a cell, so the label is drawn over the colored box.
				grid.Children.Add(currDateBox, col, row + 1); //Row/Col add +1 for header
				grid.Children.Add(dateLabel, col, row + 1); //Row/Col add +1 for header
				col++;

				// After Saturday the position wraps to column 0 of the next row.
				if (col == 7) {
					col = 0;
					row++;
				}
			}

			stack.Children.Add(grid);
			calendarScrollView.Content = stack;
		}

		private async void SingleTap_Tapped(object sender, EventArgs e) {
			// Clears the old preview first, so a failed lookup leaves the area empty rather than
			// stale.
			dayScrollView.Content = null;
			var boxView = sender as BoxView;
			if (boxView == null) {
				return;
			}
			var workoutDay = boxView.BindingContext as Tuple<int, int>;
			SetDayPreview(workoutDay);
		}

		/// <summary>
		/// Turns a (day, week) slot into a workout summary and colors the border views by status; a
		/// null slot shows a gray "Rest Day" message.
		/// </summary>
		private async void SetDayPreview(Tuple<int, int> workoutDay) {
			if (workoutDay == null) {
				dayScrollView.Content = new Label {
					Text = "Rest Day",
					FontSize = UISettings.LabelLarge,
					FontAttributes = FontAttributes.Bold,
					TextColor = Color.Gray,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					Margin = 10
				};
				viewLeft.Color = Color.Gray;
				viewTop.Color = Color.Gray;
				viewRight.Color = Color.Gray;
				viewBottom.Color = Color.Gray;
				return;
			}
			var workout = Globals.CycleManager.GetWorkout(_displayedTemplate, _displayedCycle, workoutDay.Item1, workoutDay.Item2);
			// On a lookup error only the alert is shown and the preview is not rebuilt.
			if (!string.IsNullOrEmpty(workout.Error)) {
				await DisplayAlert("Error",
					string.Format("An error occurred while retrieving the selected workout:\r\n{0}", workout.Error), "Ok");
				return;
			}

			var stack = new StackLayout {Orientation = StackOrientation.Vertical, Spacing = 5};
			var headerGrid = new Grid();
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Auto});
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)});
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Auto});


			// Converts the zero-based slot to one-based text, e.g. (0, 1) gives "W2 D1".
			var header = new Label {
				Text = string.Format("{0} - W{1} D{2}", workout.Date.Value.ToString("MM/dd"), workoutDay.Item2 + 1, workoutDay.Item1 + 1),
				FontSize = UISettings.LabelMedium,
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.Start,
				TextColor = Color.White
			};

			var viewBtn = new Label {
				Text = "View Workout",
				FontSize = UISettings.LabelMedium,
				FontAttributes = FontAttributes.Bold,
				TextColor = AppSettings.PrettyBlueColor,
				HorizontalOptions = LayoutOptions.End,
				BindingContext = workout
			};

			// Completion is checked against stored history here, not against the calendar's
			// dictionaries.
			if (Globals.CycleManager.WorkoutHistoryExists(_displayedCycle, workoutDay.Item1, workoutDay.Item2)) { //Completed
				viewLeft.Color = Color.FromHex("#00EE00");
				viewTop.Color = Color.FromHex("#00EE00");
				viewRight.Color = Color.FromHex("#00EE00");
				viewBottom.Color = Color.FromHex("#00EE00");
				header.TextColor = Color.FromHex("#00EE00");
			}
			else if (workout.Date < DateTime.Today) { //Incomplete And In Past
				viewLeft.Color = Color.FromRgb(255, 105, 105);
				viewTop.Color = Color.FromRgb(255, 105, 105);
				viewRight.Color = Color.FromRgb(255, 105, 105);
				viewBottom.Color = Color.FromRgb(255, 105, 105);
				header.TextColor = Color.FromRgb(255, 105, 105);
			}
			else { //Incomplete In Future
				viewLeft.Color = AppSettings.PrettyBlueColor;
				viewTop.Color = AppSettings.PrettyBlueColor;
				viewRight.Color = AppSettings.PrettyBlueColor;
				viewBottom.Color = AppSettings.PrettyBlueColor;
			}


			headerGrid.Children.Add(header, 0, 0);
			// The underline copies header.TextColor when created, so it must follow the status
			// coloring above; in the future case it stays white.
			headerGrid.Children.Add(new BoxView {
				HeightRequest = 1,
				VerticalOptions = LayoutOptions.End,
				Color = header.TextColor
			}, 0, 0);

			headerGrid.Children.Add(viewBtn, 2, 0);
			headerGrid.Children.Add(new BoxView {
				HeightRequest = 1,
				VerticalOptions = LayoutOptions.End,
				Color = AppSettings.PrettyBlueColor
			}, 2, 0);

			var viewTap = new TapGestureRecognizer {
				NumberOfTapsRequired = 1
			};
			viewTap.Tapped += ViewTap_Tapped;
			viewBtn.GestureRecognizers.Add(viewTap);

			stack.Children.Add(headerGrid);

			var layouts = new List<LiftLayout>();

			foreach (var lift in workout.Lifts) {
				if (!lift.Sets.Any())
					continue;
				var liftStack = new StackLayout {Orientation = StackOrientation.Vertical, Spacing = 5};
				// Merges sets with equal percentage and target reps, e.g. three sets of 5 at 85%
				// with one AMRAP print as "3x5+ @ 85%".
				var setGroups = lift.Sets.GroupBy(s => new {s.Percentage, s.TargetReps}, (key, g) => new {
					key.Percentage,
					Sets = g.Count(),
					key.TargetReps,
					HasAmrap = g.Any(x => x.IsAMRAP)
				}).ToList();
				// Any tier other than 1 gets the tier 2 color here.
				liftStack.Children.Add(new Label {Text = lift.Name, TextColor = lift.TierNumber == 1 ? AppSettings.Tier1Color : AppSettings.Tier2Color});
				foreach (var item in setGroups) {
					liftStack.Children.Add(new Label {Text = string.Format("{0}x{1}{2} @ {3}%", item.Sets, item.TargetReps, (item.HasAmrap ? "+" : ""), item.Percentage)});
				}

				layouts.Add(new LiftLayout {
					Stack = liftStack,
					Tier = lift.TierNumber,
					Order = lift.Order
				});
			}

			foreach (var lift in workout.Tier3Lifts) {
				if (!lift.Sets.Any())
					continue;
				var liftStack = new StackLayout {Orientation = StackOrientation.Vertical, Spacing = 5};
				var tierColor = lift.TierNumber == 1
					? AppSettings.Tier1Color
					: lift.TierNumber == 2
						? AppSettings.Tier2Color
						: AppSettings.Tier3Color;
				liftStack.Children.Add(new Label {Text = lift.Name, TextColor = tierColor});
				// The rep text comes from the first set only, with the set count in front.
				var mrs = lift.Sets.First();
				liftStack.Children.Add(new Label {Text = string.Format("{0} MRS @ {1} Reps", lift.Sets.Count, mrs.RepInfo)});
				layouts.Add(new LiftLayout {
					Stack = liftStack,
					Tier = lift.TierNumber,
					Order = lift.Order
				});
			}

			// If any lift lacks an Order, lifts keep insertion order (main lifts, then tier 3);
			// otherwise they are grouped by tier 1, 2, 3 and sorted by Order within each tier, and
			// only those three tiers are placed.
			if (layouts.Any(l => !l.Order.HasValue)) {
				foreach (var layout in layouts) {
					stack.Children.Add(layout.Stack);
				}
			}
			else {
				var t1Layouts = layouts.Where(l => l.Tier == 1).OrderBy(l => l.Order);
				var t2Layouts = layouts.Where(l => l.Tier == 2).OrderBy(l => l.Order);
				var t3Layouts = layouts.Where(l => l.Tier == 3).OrderBy(l => l.Order);
				foreach (var layout in t1Layouts) {
					stack.Children.Add(layout.Stack);
				}
				foreach (var layout in t2Layouts) {
					stack.Children.Add(layout.Stack);
				}
				foreach (var layout in t3Layouts) {
					stack.Children.Add(layout.Stack);
				}
			}

			dayScrollView.Content = stack;
		}

		private void ViewTap_Tapped(object sender, EventArgs e) {
			var btn = sender as Label;
			if (btn == null) {
				return;
			}
			// The link's BindingContext is the fetched workout; if it is not a WorkoutHistoryModel
			// the tap does nothing.
			var workout = btn.BindingContext as WorkoutHistoryModel;
			if (workout == null) {
				return;
			}
			var page = new MyWorkoutPage();
			page.ViewModel.CurrentWorkout = workout;
			Navigation.PushAsync(page);
		}

		/// <summary>
		/// Returning true consumes the back press so the default navigation does not run; the main
		/// page is cast to MasterPage and sent to the workout page instead.
		/// </summary>
		protected override bool OnBackButtonPressed() {
			((MasterPage) Application.Current.MainPage).GoToMyWorkout();
			return true;
		}
	}
}
