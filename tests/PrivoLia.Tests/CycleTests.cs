/*
 * End-to-end tests of cycle creation, daily workouts, missed and completed cycles, the calendar
 * and slot dating. Each test starts the app through the AppTest helpers and drives it by control
 * numbers or visible texts. It then checks the rendered screen text as well as the stored state
 * read from Globals.CycleManager and AppSettings. The bracketed numbers in the expected texts are
 * the control numbers the host prints, so they depend on each page's layout.
 */
using System;
using System.Globalization;
using System.Linq;
using PrivoLia.Helpers;
using PrivoLia.Pages;
using PrivoLia.Pages.CycleEditor;
using Xunit;

namespace PrivoLia.Tests
{
    public class CycleTests : AppTest
    {
        /// <summary>
        /// Fails the test unless the visible page is a MyWorkoutPage, and returns it typed so its
        /// ViewModel can be read.
        /// </summary>
        private MyWorkoutPage WorkoutPage => Assert.IsType<MyWorkoutPage>(Phone.VisiblePage);

        private CycleEditorPage Editor => Assert.IsType<CycleEditorPage>(Phone.VisiblePage);

        [Fact]
        public void IntroLeadsToANewCycleOfATemplate()
        {
            Start();
            Tap("Tap here");
            Assert.Contains("[4] UHF 5 Week", Screen);

            Tap("UHF 5 Week");
            var template = Globals.CycleManager.GetAllTemplates().Single(t => t.Name == "UHF 5 Week");
            Assert.Equal(template.Id, Editor.ViewModel.EditingCycle.TemplateId);
            // The new cycle's name is the template name plus " - Cycle " and today's date as
            // MM/dd, and it shows in quotes as an entry's text.
            Assert.Contains($"\"UHF 5 Week - Cycle {DateTime.Today:MM/dd}\"", Screen);
        }

        [Fact]
        public void EditorNamesTheCycleSharesTrainingMaxesAndSaves()
        {
            Start();
            Tap("Tap here");
            Tap("JT2-AB");
            Type(2, "Mine");
            Type(10, "Squat");
            Type(4, "210");
            Type(6, "abc");
            // The 210 typed at control 4 also shows at control 11, beside the lift renamed Squat,
            // so lifts with the same name share one training max field.
            Assert.Contains("[10] \"Squat\"  TM:  [11] \"210\"", Screen);
            Do("menu");
            Do("back");
            // Opening the menu and going back must leave the editor as it was, with Lat Pulldown
            // still its last control.
            Assert.EndsWith("[12] \"Lat Pulldown\"\n", Screen);

            Tap("Save");
            // Answers the alert that appears after saving, by its button text.
            Do("Go to My Workout");

            var cycle = AppSettings.ActiveCycle;
            Assert.Equal("Mine", cycle.Name);
            // The lifts of all days are flattened in order. "abc" at control 6 left that lift's
            // max at 0.
            Assert.Equal(new[] { 210m, 0m, 0m, 210m }, cycle.Days.SelectMany(d => d.Lifts).Select(l => l.TrainingMax));
            Assert.Equal("Squat", cycle.Days[1].Lifts[1].Name);
            Assert.True(AppSettings.HasCycles);
            Assert.Equal("Week 1 - Day 1", WorkoutPage.ViewModel.DayLabel);
        }

        [Fact]
        public void EditorSourcesEditTheActiveCycleCopyACompletedOneOrStartATemplate()
        {
            var active = StartWithCycle();
            var completed = NewCycle("Rippler", 100);
            completed.IsCompleted = true;
            completed.FirstDay = completed.LastDay = DateTime.Today;
            Globals.DataManager.SaveCycle(completed);
            CycleTool("Cycle Editor");

            Tap("Current Cycle");
            Assert.Equal(active.Id, Editor.ViewModel.EditingCycle.Id);
            Do("back");

            var copies = new Guid[2];
            for (int i = 0; i < 2; i++)
            {
                Tap("Completed Cycles");
                Tap(completed.Name);
                var copy = Editor.ViewModel.EditingCycle;
                // A copy of a completed cycle loses its completion flag and both dates, and takes
                // a new name carrying today's date.
                Assert.Equal((false, null, null, $"Rippler - Cycle {DateTime.Today:MM/dd}"), (copy.IsCompleted, copy.FirstDay, copy.LastDay, copy.Name));
                Tap("Save");
                Do("Continue Editing");
                copies[i] = copy.Id;
                // The two backs close the editor and the list of completed cycles, so the next
                // pass starts again from the source choice.
                Do("back");
                Do("back");
            }
            Assert.DoesNotContain(completed.Id, copies);
            Assert.NotEqual(copies[0], copies[1]);
            // The four cycles are the active one, the completed one and the two copies.
            Assert.Equal(4, Globals.CycleManager.GetAllCycles().Count);

            Tap("Templates");
            Tap("UHF 9 Week");
            Assert.Equal(9, Editor.ViewModel.EditingCycle.WeekCount);
        }

        [Fact]
        public void TodaysWorkoutIsFilledInAndSavedThenTheRestDayShows()
        {
            var cycle = StartWithCycle();
            // With a training max of 200, 80% gives 160 and 60% gives 120. The "5+" at control 10
            // marks the AMRAP set.
            Assert.Contains("[2] 160 lbs (hold)  [3] \"\"  [4] 5  80%", Screen);
            Assert.Contains("[11] 120 lbs (hold)  [12] \"\"  [13] 10  60%", Screen);
            Assert.Contains("[8] 160 lbs (hold)  [9] \"\"  [10] 5+  80%", Screen);

            // Tapping the target reps button at control 4 records 5 reps for the first set, which
            // is the 5 expected later.
            Do("4");
            Do("Thanks Bro!");
            Type(9, "8");
            var culture = CultureInfo.CurrentCulture;
            // Under a culture whose decimal separator is a comma, "52.5" must still be kept as
            // 52.5. The next assertion shows it copied to the third set's weight at control 25.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // a comma decimal separator
            Type(21, "52.5");
            CultureInfo.CurrentCulture = culture;
            Assert.Contains("[25] \"52.5\"  [26] \"\" (?)  10-15", Screen);
            Type(22, "12");
            Do("Thanks Bro!");
            Type(24, "11");
            Type(26, "10");
            Tap("Save");
            Assert.Contains("<Saved!>", Screen);

            var saved = Assert.Single(Globals.CycleManager.GetCycleHistory(cycle.Id));
            // The second set was never touched, so its reps stay null.
            Assert.Equal(new int?[] { 5, null, 8 }, saved.Lifts[0].Sets.Select(s => s.Reps));
            Assert.Equal(new int?[] { 12, 11, 10 }, saved.Tier3Lifts[0].Sets.Select(s => s.Reps));
            // Saving the first workout sets the cycle's first day.
            Assert.Equal(DateTime.Today, Globals.CycleManager.GetCycleById(cycle.Id).FirstDay);

            Start();
            // After a restart on the same day, today's slot is already logged.
            Assert.Contains("Today is a rest day!", Screen);
        }

        [Fact]
        public void RestDaySkipLoadsTheNextWorkoutDatedToday()
        {
            var cycle = StartWithCycle(logged: (0, 0, 0));
            Tap("Skip to my next workout");
            // Slots are zero-based but labels are one-based, so slot (1, 0) reads "Week 1 - Day
            // 2".
            Assert.Equal("Week 1 - Day 2", WorkoutPage.ViewModel.DayLabel);
            Assert.Equal(DateTime.Today, WorkoutPage.ViewModel.CurrentWorkout.Date);
            Tap("Save");
            Assert.True(Globals.CycleManager.WorkoutHistoryExists(cycle.Id, 1, 0));
        }

        [Fact]
        public void MissedWorkoutsArePickedUpSkippedOrTheCycleCompleted()
        {
            var cycle = StartWithCycle(logged: (0, 0, 5));
            // The log from five days ago puts the next slot four days ago, which makes one missed
            // workout.
            Assert.Contains("You've missed 1 workout(s). What would you like to do?", Screen);
            Tap("Pick up where I left off");
            Assert.Equal((1, 0, DateTime.Today), (WorkoutPage.ViewModel.CurrentWorkout.CycleDay, WorkoutPage.ViewModel.CurrentWorkout.CycleWeek, WorkoutPage.ViewModel.CurrentWorkout.Date));

            // Picking up was never saved, so the restart asks again.
            Start();
            Tap("Skip the workouts I missed");
            Assert.Equal("Week 2 - Day 1", WorkoutPage.ViewModel.DayLabel);

            cycle = NewCycle("JT2-AB", 200);
            Log(cycle, 0, 0, DateTime.Today.AddDays(-60));
            AppSettings.ActiveCycle = cycle;
            Start();
            // JT2-AB has 6 weeks of 2 days, which makes 12 slots. With one logged 60 days ago, the
            // other 11 are missed and the cycle's end has passed.
            Assert.Contains("You've missed 11 workout(s) and passed the end of this Cycle.", Screen);
            Tap("Complete this Cycle");
            Assert.Contains("Your current Cycle is complete!", Screen);
            Assert.Equal("Cycle Completed", Phone.PendingAlert.Title);
            var completed = Globals.CycleManager.GetCycleById(cycle.Id);
            Assert.Equal((true, DateTime.Today), (completed.IsCompleted, completed.LastDay));
        }

        [Fact]
        public void SavingTheLastSlotCompletesTheCycle()
        {
            // Day 0 of week 5 was logged yesterday, which leaves only the template's last slot.
            var cycle = StartWithCycle(logged: (0, 5, 1));
            Assert.Equal("Week 6 - Day 2", WorkoutPage.ViewModel.DayLabel);
            Tap("Save");
            var completed = Globals.CycleManager.GetCycleById(cycle.Id);
            Assert.Equal((true, DateTime.Today), (completed.IsCompleted, completed.LastDay));

            Start();
            Assert.Contains("Your current Cycle is complete!", Screen);
            Assert.Equal("Cycle Completed|You have completed your current Cycle.", LastAlert);
            Do("OK");
            Tap("Tap to create a new Cycle");
            Assert.IsType<ChooseSourcePage>(Phone.VisiblePage);
        }

        [Fact]
        public void LastTier3WorkoutIsShownOnceEverySetIsFinished()
        {
            StartWithCycle();
            Tap("View Last Workout");
            Assert.Equal("No historical MRS data was found for this lift.", Phone.PendingAlert.Message);
            Do("OK");

            Type(21, "60");
            Type(22, "15");
            Do("Thanks Bro!");
            Tap("Save");
            // Waits up to 20 times 0.5 seconds for the "<Saved!>" banner to go before tapping
            // again.
            for (int i = 0; i < 20 && Screen.Contains("<Saved!>"); i++)
                Do("wait 0.5");
            Tap("View Last Workout");
            // Only the first tier 3 set was finished, so nothing counts as history yet.
            Assert.Equal("No historical MRS data was found for this lift.", Phone.PendingAlert.Message);
            Do("OK");

            Type(24, "13");
            Type(26, "12");
            Tap("Save");
            Tap("View Last Workout");
            // The weight 60 typed at control 21 also fills the later sets, so all three lines read
            // 60. Newlines are normalised before the comparison.
            Assert.Equal($"Last MRS workout for Leg Press ({DateTime.Today:MM/dd}):\n\n60 x 15\n60 x 13\n60 x 12\n", Phone.PendingAlert.Message.Replace(Environment.NewLine, "\n"));
        }

        [Fact]
        public void CalendarColoursTheCycleAndPreviewsADay()
        {
            StartWithCycle(logged: (0, 0, 5));
            Menu("Calendar");
            // With day 0 of week 0 logged five days ago, that date is green and the missed slot
            // the next day is red. Week 2 day 1 falls seven days after the log, at today plus 2,
            // and is blue, while tomorrow holds no slot and is grey.
            Assert.Contains($"{DateTime.Today.AddDays(-5):M/d} green", Screen);
            Assert.Contains($"{DateTime.Today.AddDays(-4):M/d} red", Screen);
            Assert.Contains($"{DateTime.Today.AddDays(2):M/d} blue", Screen);
            Assert.Contains($"{DateTime.Today.AddDays(1):M/d} grey", Screen);

            Tap($"{DateTime.Today.AddDays(2):M/d} blue");
            Assert.Contains($"{DateTime.Today.AddDays(2):MM/dd} - W2 D1", Screen);
            Assert.Contains("3x4+ @ 85%", Screen);
            Assert.Contains("3x8 @ 65%", Screen);
            Assert.Contains("3 MRS @ 10-15 Reps", Screen);

            Tap("View Workout");
            // CycleWeek is zero-based, so 1 is the W2 shown in the preview.
            Assert.Equal(1, WorkoutPage.ViewModel.CurrentWorkout.CycleWeek);
            Do("back");
            Do("back");
            Assert.IsType<MyWorkoutPage>(Phone.VisiblePage);
        }

        [Fact]
        public void CalendarOpensWithTwoWorkoutsLoggedOnOneDay()
        {
            StartWithCycle(logged: new[] { (0, 0, 0), (1, 0, 0) });
            Menu("Calendar");
            Assert.IsType<CycleCalendarPage>(Phone.VisiblePage);
            Assert.Contains($"{DateTime.Today:M/d} green", Screen);
            // When two workouts are logged on one day, the calendar must still open, and its
            // preview of today shows the later slot.
            Assert.Contains($"{DateTime.Today:MM/dd} - W1 D2", Screen);
        }

        [Fact]
        public void ChangeCycleMakesAnUnfinishedCycleActive()
        {
            StartWithCycle();
            var other = NewCycle("UHF 5 Week", 100);
            var completed = NewCycle("Rippler", 100);
            completed.IsCompleted = true;
            Globals.DataManager.SaveCycle(completed);
            CycleTool("Change Cycle");
            // The completed cycle's name must not be listed; the other cycle's name is removed
            // from the text first, so only the completed name is looked for.
            Assert.DoesNotContain(completed.Name + " ", Screen.Replace(other.Name, ""));

            Tap(other.Name);
            Assert.Equal(other.Id, AppSettings.ActiveCycle.Id);
            Assert.Equal(other.Id, WorkoutPage.ViewModel.CurrentWorkout.CycleId);
        }

        [Fact]
        public void SlotsFollowTheTemplateAndAreDatedFromTheLastLoggedWorkout()
        {
            var cycle = StartWithCycle();
            var manager = Globals.CycleManager;
            // The expected tuples are the (day, week) of the next slot. They give (1, 0) after the
            // first slot and (0, 1) to start week 2, and (-1, -1) once the last slot of the
            // six-week template has passed.
            Assert.Equal(Tuple.Create(1, 0), manager.GetNextWorkoutDay(cycle.TemplateId, 0, 0));
            Assert.Equal(Tuple.Create(0, 1), manager.GetNextWorkoutDay(cycle.TemplateId, 0, 1));
            Assert.Equal(Tuple.Create(-1, -1), manager.GetNextWorkoutDay(cycle.TemplateId, 5, 1));
            // With nothing logged, slot (1, 0) is dated tomorrow and week 2 day 1 a week from
            // today.
            Assert.Equal(DateTime.Today.AddDays(1), manager.GetWorkoutDate(cycle.Id, 1, 0));
            Assert.Equal(DateTime.Today.AddDays(7), manager.GetWorkoutDate(cycle.Id, 0, 1));

            Log(cycle, 1, 0, DateTime.Today.AddDays(-3));
            Assert.Equal(DateTime.Today.AddDays(-3), manager.GetWorkoutDate(cycle.Id, 1, 0));
            // Logging slot (1, 0) three days ago moves the dates: week 2 day 1 comes six days
            // after that log, so -3 + 6 gives today plus 3.
            Assert.Equal(DateTime.Today.AddDays(3), manager.GetWorkoutDate(cycle.Id, 0, 1));
            Assert.Equal(Tuple.Create(0, 1), manager.GetTodayWorkout(cycle.Id));

            Log(cycle, 1, 5, DateTime.Today);
            // Logging the last slot leaves no slot for today.
            Assert.Equal(Tuple.Create(-1, -1), manager.GetTodayWorkout(cycle.Id));
        }

        [Theory]
        [InlineData(2.5, 162.5)]
        [InlineData(5, 165)]
        [InlineData(10, 160)]
        public void WeightsAreRoundedToTheNearestSetting(double nearest, double weight)
        {
            var cycle = StartWithCycle(trainingMax: 204.5m);
            AppSettings.RoundToNearest = nearest;
            // A training max of 204.5 times 80% gives 163.6. Rounded to the nearest 2.5 that is 65
            // steps, or 162.5; to the nearest 5 it is 33 steps, or 165; and to the nearest 10 it
            // is 16 steps, or 160.
            Assert.Equal(weight, Globals.CycleManager.GetWorkout(cycle.TemplateId, cycle.Id, 0, 0).Lifts[0].Sets[0].Weight);
        }

        [Fact]
        public void WorkoutOfAMissingTemplateOrSlotCarriesAnError()
        {
            var cycle = StartWithCycle();
            // A random Guid matches no template, so the workout carries an error and no lifts
            // instead of throwing.
            var noTemplate = Globals.CycleManager.GetWorkout(Guid.NewGuid(), cycle.Id, 0, 0);
            Assert.False(string.IsNullOrEmpty(noTemplate.Error));
            Assert.Empty(noTemplate.Lifts);
            Assert.False(string.IsNullOrEmpty(Globals.CycleManager.GetWorkout(cycle.TemplateId, cycle.Id, -1, -1).Error));
        }
    }
}
