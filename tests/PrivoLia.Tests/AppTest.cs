/*
 * Base class for the xUnit tests that run the app on the phone host. Every test gets its own
 * temporary data folder, which is set as XDG_DATA_HOME and given a new DataManagement, and Dispose
 * deletes that folder afterwards. Helpers drive the screens with the host's text commands and also
 * write data straight through Globals. NewCycle, Log and StartWithCycle build stored cycles and
 * logged workouts, and WriteOlderFormat places files under AppData. Parallel runs are turned off
 * for the whole assembly, because the tests share one environment variable and the static Globals
 * and AppSettings.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using PhoneHost;
using PrivoLia.Helpers;
using WELNOVO.Core.Model.Cycle;
using WELNOVO.Core.Model.WorkoutHistory;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrivoLia.Tests
{
    /// <summary>
    /// Each test runs the app on the phone stand-in over a fresh XDG_DATA_HOME folder.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        /// <summary>
        /// The folder is made as the instance is built, before the constructor body runs. xUnit
        /// builds one instance for each test, so no two tests share a data folder.
        /// </summary>
        protected readonly string DataHome = Directory.CreateTempSubdirectory("privolia-test").FullName;
        protected Phone Phone;

        protected AppTest()
        {
            Phone.SetUp();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
            Globals.DataManager = new DataManagement();
        }

        public void Dispose()
        {
            // The delete is recursive, so it also removes everything the app wrote during the
            // test.
            Directory.Delete(DataHome, true);
        }

        /// <summary>
        /// WriteOlderFormat writes its files into this folder.
        /// </summary>
        protected string AppData => Path.Combine(DataHome, "PrivoLia");

        /// <summary>Starts the app, or starts it again as after a restart.</summary>
        protected void Start() => Phone = Phone.Start();

        protected void Do(string command) => Phone.Do(command);

        /// <summary>
        /// Find gives the number of the control whose text matches, and sending that number on its
        /// own as a command taps the control.
        /// </summary>
        protected void Tap(string text) => Phone.Do(Phone.Find(text).ToString());

        protected void Type(int control, string text) => Phone.Do($"type {control} {text}");

        protected string Screen => Phone.Screen();

        protected void Menu(string item)
        {
            Do("menu");
            Tap(item);
        }

        protected void CycleTool(string row)
        {
            Menu("Cycle Tools");
            Tap(row);
        }

        /// <summary>
        /// The title and message of the newest alert, joined by "|", for example "Cycle
        /// Completed|You have completed your current Cycle.".
        /// </summary>
        protected string LastAlert => Phone.Alerts.Last().Title + "|" + Phone.Alerts.Last().Message;

        protected static CycleModel NewCycle(string templateName, decimal trainingMax)
        {
            // Uses the first template with that name. The templates must already be installed, so
            // a Start has to come first.
            var template = Globals.CycleManager.GetAllTemplates().First(t => t.Name == templateName);
            var cycle = CycleModel.FromTemplate(template);
            // Every lift on every day gets the same training max. The cycle is saved but not made
            // active.
            foreach (var lift in cycle.Days.SelectMany(d => d.Lifts))
                lift.TrainingMax = trainingMax;
            Globals.DataManager.SaveCycle(cycle);
            return cycle;
        }

        /// <summary>
        /// The first start installs the templates; a cycle is stored and made active, its workouts
        /// logged, and the app started again.
        /// </summary>
        protected CycleModel StartWithCycle(string templateName = "JT2-AB", decimal trainingMax = 200, params (int Day, int Week, int DaysAgo)[] logged)
        {
            Start();
            var cycle = NewCycle(templateName, trainingMax);
            AppSettings.HasCycles = true;
            AppSettings.ActiveCycle = cycle;
            foreach (var slot in logged)
                Log(cycle, slot.Day, slot.Week, DateTime.Today.AddDays(-slot.DaysAgo));
            Start();
            return cycle;
        }

        /// <summary>Logs a workout of the slot on the given date: every set done at its target.</summary>
        protected static WorkoutHistoryModel Log(CycleModel cycle, int day, int week, DateTime date)
        {
            var workout = Globals.CycleManager.GetWorkout(cycle.TemplateId, cycle.Id, day, week);
            workout.Date = date;
            foreach (var set in workout.Lifts.SelectMany(l => l.Sets))
                set.Reps = set.TargetReps + (set.IsAMRAP ? 2 : 0);
            foreach (var set in workout.Tier3Lifts.SelectMany(l => l.Sets))
            {
                set.Weight = 50;
                // Each tier 3 set is logged at 50 with one rep over its minimum, so a 10-15 set
                // records 11.
                set.Reps = set.MinReps + 1;
            }
            Globals.DataManager.SaveWorkout(workout);
            return workout;
        }

        /// <summary>Writes a list in the older format: Base64 of the GZip of XmlSerializer XML.</summary>
        protected void WriteOlderFormat<T>(string fileName, params T[] items)
        {
            var xml = new StringWriter();
            new XmlSerializer(typeof(System.Collections.Generic.List<T>)).Serialize(xml, items.ToList());
            var bytes = new MemoryStream();
            // leaveOpen is true, so the MemoryStream is still readable after the GZipStream is
            // disposed. Disposing the GZipStream flushes the last compressed bytes before ToArray
            // reads them.
            using (var gzip = new GZipStream(bytes, CompressionMode.Compress, true))
                gzip.Write(Encoding.UTF8.GetBytes(xml.ToString()));
            // A fresh data home does not have this folder yet, and WriteAllText would fail without
            // it.
            Directory.CreateDirectory(AppData);
            File.WriteAllText(Path.Combine(AppData, fileName), Convert.ToBase64String(bytes.ToArray()));
        }
    }
}
