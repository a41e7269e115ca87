/*
 * Tests what happens at app start and during data export. A first start installs five bundled
 * templates and shows the intro page, from which the menu reaches each main page. A start that
 * finds files in the older format takes in their templates, cycles and logged workouts. The Data
 * Backup tool writes CSV files into a Downloads folder under DataHome. Tests launch the app with
 * Start and inspect Globals.CycleManager, AppSettings, the visible page or the pending alert.
 * ExportedLines takes the file name from the export alert, dismisses the alert, and returns the
 * file's non-blank lines.
 */
using System;
using System.IO;
using System.Linq;
using PrivoLia.Helpers;
using PrivoLia.Pages;
using WELNOVO.Core.Model.Cycle;
using WELNOVO.Core.Model.Template;
using WELNOVO.Core.Model.WorkoutHistory;
using Xunit;

namespace PrivoLia.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void FirstStartInstallsTheBundledTemplatesOnceAndShowsTheIntroAndMenu()
        {
            Start();

            var templates = Globals.CycleManager.GetAllTemplates();
            Assert.Equal(new[] { "JT2-AB", "JT2-CD", "Rippler", "UHF 5 Week", "UHF 9 Week" }, templates.Select(t => t.Name));
            Assert.Equal(5, templates.Single(t => t.Name == "UHF 5 Week").Weeks);
            Assert.Equal(9, templates.Single(t => t.Name == "UHF 9 Week").Weeks);
            // Every bundled day holds a tier 1 lift, then a tier 2 lift, then exactly one tier 3
            // lift. Each main lift has sets in as many weeks as its template has weeks.
            foreach (var day in templates.SelectMany(t => t.Days, (t, d) => (t.Weeks, d)))
            {
                Assert.Equal(new[] { 1, 2 }, day.d.Lifts.Select(l => l.TierNumber));
                Assert.Equal(3, Assert.Single(day.d.Tier3Lifts).TierNumber);
                Assert.All(day.d.Lifts, l => Assert.Equal(day.Weeks, l.Weeks.Count(w => w.Sets.Any())));
            }

            Assert.IsType<IntroPage>(Phone.VisiblePage);
            Menu("Calendar");
            Assert.IsType<CycleCalendarPage>(Phone.VisiblePage);
            Menu("Cycle Tools");
            Assert.IsType<CycleToolsPage>(Phone.VisiblePage);
            Menu("Settings");
            Assert.IsType<OptionsPage>(Phone.VisiblePage);
            Menu("My Workout");
            Assert.IsType<IntroPage>(Phone.VisiblePage);

            // A second start installs nothing again, not even a template that was deleted.
            File.Delete(Directory.GetFiles(Path.Combine(AppData, "template")).First());
            Start();
            Assert.Equal(4, Globals.CycleManager.GetAllTemplates().Count);
        }

        [Fact]
        public void FirstStartTakesInOlderData()
        {
            // The template, cycle and workouts are built in memory and written in the older
            // format, so the start below has something to take in.
            var template = new TemplateModel { Name = "Older", Weeks = 1, Days = { new DayModel { Lifts = { new LiftModel { LiftName = "Squat", TierNumber = 1 } } } } };
            var cycle = CycleModel.FromTemplate(template);
            var logged = new WorkoutHistoryModel { CycleId = cycle.Id, Date = DateTime.Today, Lifts = { new LiftHistoryModel { Name = "Squat", Sets = { new SetHistoryModel { Weight = 100, Reps = 5 } } } } };
            // This workout has no date and a set with no reps. Only the logged workout is expected
            // back, with its 5 reps.
            var notLogged = new WorkoutHistoryModel { CycleId = cycle.Id, CycleWeek = 1, Lifts = { new LiftHistoryModel { Name = "Squat", Sets = { new SetHistoryModel { Weight = 100 } } } } };
            WriteOlderFormat("templates.welnovo", template);
            WriteOlderFormat("cycles.welnovo", cycle);
            WriteOlderFormat("workouthistory.welnovo", logged, notLogged);

            Start();

            Assert.Equal("Older", Globals.CycleManager.GetTemplateById(template.Id).Name);
            Assert.Equal(cycle.Name, Globals.CycleManager.GetCycleById(cycle.Id).Name);
            // Taking in a cycle also turns HasCycles on, and the cycle's name is shown on the
            // first screen.
            Assert.True(AppSettings.HasCycles);
            var history = Assert.Single(Globals.CycleManager.GetCycleHistory(cycle.Id));
            Assert.Equal(5, history.Lifts[0].Sets[0].Reps);
            Assert.Contains(cycle.Name, Screen);
        }

        [Fact]
        public void DataBackupWritesCsvFilesIntoDownloads()
        {
            var active = StartWithCycle();
            Log(active, 0, 0, DateTime.Today.AddDays(-1));
            Log(NewCycle("UHF 5 Week", 100), 0, 0, DateTime.Today);
            CycleTool("Data Backup");

            Tap("Current Workout History - CSV");
            var current = ExportedLines();
            // The current export covers only the active cycle's single logged day, 9 lines in
            // date, lift, weight, reps order. The date is written in DateTime's default format.
            Assert.Equal(9, current.Length);
            Assert.Equal($"{DateTime.Today.AddDays(-1)},Squat,160,5", current[0]);
            Assert.Equal($"{DateTime.Today.AddDays(-1)},Leg Press,50,11", current[8]);

            Tap("All Workout History - CSV");
            var all = ExportedLines();
            // The all-cycles export repeats those 9 lines first, then the other cycle's day logged
            // today at weight 80.
            Assert.Equal(18, all.Length);
            Assert.Equal(current, all.Take(9));
            Assert.Equal($"{DateTime.Today},Squat,80,5", all[9]);
        }

        private string[] ExportedLines()
        {
            Assert.Equal("Exported!", Phone.PendingAlert.Title);
            var fileName = Phone.PendingAlert.Message.Replace("Exported to Downloads folder as ", "").TrimEnd('!');
            Do("OK");
            // Blank lines are dropped so the line counts above match the logged sets only.
            return File.ReadAllLines(Path.Combine(DataHome, "Downloads", fileName)).Where(l => l != "").ToArray();
        }
    }
}
