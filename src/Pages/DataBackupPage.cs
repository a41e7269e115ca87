/*
 * Exports workout data to the device's Downloads folder through a platform storage service
 * obtained from DependencyService. SetList builds list entries whose Tapped handlers call an
 * export method and then show the returned file name in an alert. CSV export writes one line per
 * set, for either the active cycle or all history. XML and JSON export serialize an ExportRoot
 * holding all history and all cycles. Each export names its file with a timestamp to the minute.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using WELNOVO.Core.Model.Cycle;
using WELNOVO.Core.Model.WorkoutHistory;
using PrivoLia.Helpers;
using PrivoLia.ObnoxiousCrossPlatformInterfaces;
using PrivoLia.Views;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace PrivoLia.Pages
{
    public partial class DataBackupPage : ContentPage
    {
        /// <summary>
        /// Resolved once when the page is constructed; every export writes through this instance.
        /// </summary>
        private readonly IGoddamnStorageService _storageService = DependencyService.Get<IGoddamnStorageService>();

        public DataBackupPage()
        {
            InitializeComponent();
            SetList();
        }

        private void SetList()
        {
            var csvCurrentWorkoutHistory = new LessShittyListViewItem
            {
                Text = "Current Workout History - CSV",
                Detail = "Exports only the active cycle's workout history in CSV format"
            };
            // false limits the CSV to the active cycle's history; the export runs synchronously
            // before the alert appears.
            csvCurrentWorkoutHistory.Tapped += (s, e) =>
            {
                var fileName = ExportWorkoutHistoryCSV(false);
                SuccessMessage(fileName);
            };

            var csvAllWorkoutHistory = new LessShittyListViewItem
            {
                Text = "All Workout History - CSV",
                Detail = "Exports all workout history in CSV format"
            };
            // true exports every cycle's history rather than only the active cycle's.
            csvAllWorkoutHistory.Tapped += (s, e) =>
            {
                var fileName = ExportWorkoutHistoryCSV(true);
                SuccessMessage(fileName);
            };

            var xmlAllWorkoutHistory = new LessShittyListViewItem
            {
                Text = "Workout/Cycles - XML",
                Detail = "Exports your workout history and cycles as XML"
            };
            xmlAllWorkoutHistory.Tapped += (s, e) =>
            {
                var fileName = ExportXML();
                SuccessMessage(fileName);
            };

            var jsonAllWorkoutHistory = new LessShittyListViewItem
            {
                Text = "Workout/Cycles - JSON",
                Detail = "Exports your workout history and cycles as JSON"
            };
            jsonAllWorkoutHistory.Tapped += (s, e) =>
            {
                var fileName = ExportJson();
                SuccessMessage(fileName);
            };

            var itemSource = new List<LessShittyListViewItem>
            {
                csvCurrentWorkoutHistory,
                csvAllWorkoutHistory
            };

            ToolsList.ItemsSource = itemSource;
        }

        /// <summary>
        /// Awaited inside async void, so the Tapped handler returns before the user dismisses the
        /// alert.
        /// </summary>
        private async void SuccessMessage(string fileName)
        {
            await DisplayAlert("Exported!", $"Exported to Downloads folder as {fileName}!", "OK");
        }

        private string ExportXML()
        {
            var exportRoot = GetExportRoot();

            // XmlSerializer needs ExportRoot to be public with a parameterless constructor, which
            // the nested public class provides.
            var serializer = new XmlSerializer(typeof(ExportRoot));

            // Serializes to an in-memory string first, because the storage service takes the file
            // content as text.
            var sw = new StringWriter();
            serializer.Serialize(sw, exportRoot);
            var fileContent = sw.ToString();
            
            // The MM.dd.yyyy.HH.mm pattern gives minute precision, so two exports in the same
            // minute get the same name.
            var fileName = $"welnovo_data_{DateTime.Now.ToString("MM.dd.yyyy.HH.mm")}.xml";
            _storageService.SaveToDownloads(fileName, fileContent);
            return fileName;
        }

        private string ExportJson()
        {
            var exportRoot = GetExportRoot();
            // Uses default Json.NET settings: no indentation, and property names as declared on
            // the models.
            var fileContent = JsonConvert.SerializeObject(exportRoot);

            var fileName = $"welnovo_data_{DateTime.Now.ToString("MM.dd.yyyy.HH.mm")}.json";
            _storageService.SaveToDownloads(fileName, fileContent);
            return fileName;
        }

        private ExportRoot GetExportRoot()
        {
            // Both lists are read from Globals.CycleManager on each export, so the file holds the
            // data as it is at tap time.
            var exportRoot = new ExportRoot
            {
                WorkoutHistory = Globals.CycleManager.GetAllCycleHistory().ToList(),
                Cycles = Globals.CycleManager.GetAllCycles()
            };
            return exportRoot;
        }

        public class ExportRoot
        {
            public List<WorkoutHistoryModel> WorkoutHistory { get; set; }
            public List<CycleModel> Cycles { get; set; }
        }

        /// <summary>
        /// When all is false, AppSettings.ActiveCycle must be non-null, since its Id is read to
        /// pick that cycle's history.
        /// </summary>
        private string ExportWorkoutHistoryCSV(bool all)
        {
            // Workouts are sorted by Date ascending; OrderBy is stable, so workouts on the same
            // date keep the order the manager returned them in.
            var history = (all ? 
                Globals.CycleManager.GetAllCycleHistory() : 
                Globals.CycleManager.GetCycleHistory(AppSettings.ActiveCycle.Id))
                .OrderBy(w => w.Date)
                .ToList();

            var sb = new StringBuilder();
            foreach (var workout in history)
            {
                foreach (var lift in workout.Lifts)
                {
                    // Each set becomes one line of the form Date,LiftName,Weight,Reps; a lift with
                    // 3 sets yields 3 lines repeating the same date and name.
                    var data = string.Join(",", workout.Date, lift.Name);
                    foreach (var set in lift.Sets)
                    {
                        var setData = string.Join(",", set.Weight, set.Reps);
                        var ser = string.Join(",", new[] { data, setData });
                        sb.AppendLine(ser);
                    }
                }

                // Tier3Lifts rows use the same column layout and come after the main lifts, with
                // no column marking the tier.
                foreach (var lift in workout.Tier3Lifts)
                {
                    var data = string.Join(",", workout.Date, lift.Name);
                    foreach (var set in lift.Sets)
                    {
                        var setData = string.Join(",", set.Weight, set.Reps);
                        var ser = string.Join(",", new[] { data, setData });
                        sb.AppendLine(ser);
                    }
                }

                // Two empty lines separate one workout's rows from the next workout's rows.
                sb.AppendLine();
                sb.AppendLine();
            }

            // Uses the same minute-precision timestamp as the XML and JSON exports, with a
            // different prefix and a .csv extension.
            var fileName = $"welnovo_history_exported_{DateTime.Now.ToString("MM.dd.yyyy.HH.mm")}.csv";
            _storageService.SaveToDownloads(fileName, sb.ToString());
            return fileName;
        }
    }
}
