/*
 * Stores templates, cycles and workout history as JSON text files under the app storage folder,
 * using the platform IFileManagement service. The constructor works out the base folders once.
 * Templates sit side by side in "template" as <id>.template.welnovo. Each cycle gets its own
 * subfolder in "cycle", holding <id>.cycle.welnovo and one <week>.<day>.workout.welnovo file per
 * workout. Single-item loads return null when the text is empty or can't be parsed.
 * InstallEmbeddedTemplates and MigrateLegacyData import bundled templates and legacy data once
 * each, and AppSettings flags record that the import has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using WELNOVO.Core.Model.Cycle;
using WELNOVO.Core.Model.Template;
using WELNOVO.Core.Model.WorkoutHistory;
using WELNOVO.Core.Utility;
using PrivoLia.ObnoxiousCrossPlatformInterfaces;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace PrivoLia.Helpers
{
    public class DataManagement
    {
        /// <summary>
        /// These are assigned only by SetDataPaths, called from the constructor, and every path
        /// helper below builds on TemplateBasePath or CycleBasePath.
        /// </summary>
        private string StoragePath;
        private string TemplateBasePath;
        private string CycleBasePath;

        /// <summary>
        /// These suffixes follow an id or a week.day prefix in each file name, and the bulk loads
        /// also pass them as LoadFiles filters.
        /// </summary>
        private const string TemplateExtension = "template.welnovo";
        private const string CycleExtension = "cycle.welnovo";
        private const string WorkoutExtension = "workout.welnovo";

        /// <summary>
        /// Both services are resolved when the object is built. MigrateLegacyData allows
        /// StorageService to be null, but Files is needed at once by the constructor.
        /// </summary>
        readonly IGoddamnStorageService StorageService = DependencyService.Get<IGoddamnStorageService>();
        readonly IFileManagement Files = DependencyService.Get<IFileManagement>();

        public DataManagement()
        {
            SetDataPaths(Files.AppStoragePath());
        }

        private void SetDataPaths(string storagePath)
        {
            StoragePath = storagePath;
            CycleBasePath = Path.Combine(StoragePath, "cycle");
            TemplateBasePath = Path.Combine(StoragePath, "template");
        }

        /// <summary>
        /// The path is derived only from ids, or from week and day, so saving the same item again
        /// targets the same file.
        /// </summary>
        private void SaveObject(string path, object obj)
        {
            var json = JsonConvert.SerializeObject(obj);
            Files.SaveToFile(path, json);
        }

        private T TryLoadObject<T>(string path) where T : class
        {
            var text = Files.LoadFromFile(path);

            // Null or empty text returns null without trying to parse it.
            if (string.IsNullOrEmpty(text))
                return null;

            try
            {
                return JsonConvert.DeserializeObject<T>(text);
            }
            catch
            {
                // Any deserialization exception also yields null, so a caller sees an unparsable
                // file the same way as an empty one.
                return null;
            }
        }

        public void InstallEmbeddedTemplates()
        {
            // Each block runs only while its flag is false. The flag is set even when a template
            // with that Id was already stored, in which case the stored copy is kept rather than
            // replaced.
            if (!AppSettings.HasInstalledUHF5)
            {
                var template = LoadEmbeddedTemplate("UHF.5.Week.template.welnovo");
                if (TryLoadTemplate(template.Id) == null)
                    SaveTemplate(template);

                AppSettings.HasInstalledUHF5 = true;
            }

            if (!AppSettings.HasInstalledUHF9)
            {
                var template = LoadEmbeddedTemplate("UHF.9.Week.template.welnovo");
                if (TryLoadTemplate(template.Id) == null)
                    SaveTemplate(template);

                AppSettings.HasInstalledUHF9 = true;
            }

            if (!AppSettings.HasInstalledJTAB)
            {
                var template = LoadEmbeddedTemplate("JT2-AB.template.welnovo");
                if (TryLoadTemplate(template.Id) == null)
                    SaveTemplate(template);

                AppSettings.HasInstalledJTAB = true;
            }

            if (!AppSettings.HasInstalledJTCD)
            {
                var template = LoadEmbeddedTemplate("JT2-CD.template.welnovo");
                if (TryLoadTemplate(template.Id) == null)
                    SaveTemplate(template);

                AppSettings.HasInstalledJTCD = true;
            }

            if (!AppSettings.HasInstalledRippler)
            {
                var template = LoadEmbeddedTemplate("Rippler.template.welnovo");
                if (TryLoadTemplate(template.Id) == null)
                    SaveTemplate(template);

                AppSettings.HasInstalledRippler = true;
            }
        }

        public void MigrateLegacyData()
        {
            // Migration runs once: the flag is set only at the end, or right away when no
            // StorageService is registered.
            if (AppSettings.HasMigratedLegacyData)
                return;

            if (StorageService == null)
            {
                AppSettings.HasMigratedLegacyData = true;
                return;
            }

            var templates = StorageService.LoadTemplates();
            // Legacy templates are saved without the existence check used at install, so they
            // replace any stored template with the same Id.
            foreach (var template in templates)
            {
                SaveTemplate(template);
            }

            var cycles = StorageService.LoadCycles();
            // HasCycles is set only when the legacy source returned at least one cycle.
            if (cycles.Any())
                AppSettings.HasCycles = true;

            foreach (var cycle in cycles)
            {
                SaveCycle(cycle);
            }

            var workouts = StorageService.LoadWorkoutHistory();
            foreach (var workout in workouts)
            {
                // A workout is skipped when every set in both Lifts and Tier3Lifts has no Reps
                // value. Two lifts whose sets all have null Reps are dropped, but one set with
                // Reps 5 keeps the workout. All is true on empty collections, so a workout with no
                // lifts at all is also skipped.
                if (workout.Lifts.All(l => l.Sets.All(s => !s.Reps.HasValue)) && workout.Tier3Lifts.All(l => l.Sets.All(s => !s.Reps.HasValue))) continue;
                SaveWorkout(workout);
            }

            // If an exception escapes any import above, this line is never reached, and the whole
            // migration runs again next time.
            AppSettings.HasMigratedLegacyData = true;
        }


        /// <summary>
        /// Copies in only the templates from StorageService whose Id is not already stored here.
        /// </summary>
        public void LoadDownloadedTemplates()
        {
            List<TemplateModel> templates = StorageService.LoadTemplates();

            foreach (var template in templates)
            {
                if (TryLoadTemplate(template.Id) == null)
                    SaveTemplate(template);
            }
        }

        private TemplateModel LoadEmbeddedTemplate(string fileName)
        {
            // The resource name is the assembly's "PrivoLia." prefix plus the file name, so the
            // bundled files must be embedded under that namespace.
            var stream = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream("PrivoLia." + fileName);
            var text = "";

            using (var reader = new System.IO.StreamReader(stream))
                text = reader.ReadToEnd();

            // Bundled files use the compressed XML format read by OldDeserialize. Once
            // SaveTemplate writes them out, they are stored as JSON like every other template.
            return OldDeserialize<TemplateModel>(text);
        }

        T OldDeserialize<T>(string text)
        {
            // The text is decompressed before XmlSerializer reads it.
            text = Compression.DecompressString(text);
            var serializer = new XmlSerializer(typeof(T));
            using (var reader = new StringReader(text))
                return (T)serializer.Deserialize(reader);
        }

        public List<TemplateModel> TryLoadAllTemplates()
        {
            var list = new List<TemplateModel>();

            // Only the template folder itself is searched, not subfolders, because templates are
            // stored side by side.
            var loadedConfigs = Files.LoadFiles(TemplateBasePath, TemplateExtension);

            // With no matching files, the result is an empty list.
            if (!loadedConfigs.Any())
                return list;

            foreach (var config in loadedConfigs)
            {
                // Unlike the single-item loads, parse errors here are not caught and propagate to
                // the caller.
                list.Add(JsonConvert.DeserializeObject<TemplateModel>(config));
            }

            return list;
        }

        public TemplateModel TryLoadTemplate(Guid templateId)
        {
            var path = TemplatePath(templateId);
            return TryLoadObject<TemplateModel>(path);
        }

        public void SaveTemplate(TemplateModel template)
        {
            var path = TemplatePath(template.Id);
            SaveObject(path, template);
        }

        private string TemplatePath(Guid templateId)
        {
            return Path.Combine(TemplateBasePath, TemplateFileName(templateId));
        }

        private string TemplateFileName(Guid templateId)
        {
            // The Guid's default string form comes first, giving "<id>.template.welnovo".
            return $"{templateId}.{TemplateExtension}";
        }

        public List<CycleModel> TryLoadAllCycles()
        {
            var list = new List<CycleModel>();

            // Each cycle file lives in its own subfolder, so subfolders are searched.
            var loadedConfigs = Files.LoadFromSubDirectories(CycleBasePath, CycleExtension);

            if (!loadedConfigs.Any())
                return list;

            foreach (var config in loadedConfigs)
            {
                list.Add(JsonConvert.DeserializeObject<CycleModel>(config));
            }

            return list;
        }

        public CycleModel TryLoadCycle(Guid cycleId)
        {
            var path = CyclePath(cycleId);
            return TryLoadObject<CycleModel>(path);
        }

        public void SaveCycle(CycleModel cycle)
        {
            var path = CyclePath(cycle.Id);
            SaveObject(path, cycle);
        }

        private string CyclePath(Guid cycleId)
        {
            // For example: cycle/<id>/<id>.cycle.welnovo.
            return Path.Combine(CycleBasePath, cycleId.ToString(), CycleFileName(cycleId));
        }

        private string CycleFileName(Guid cycleId)
        {
            return $"{cycleId}.{CycleExtension}";
        }

        /// <summary>
        /// Only the file's presence is checked, and its contents are not parsed.
        /// </summary>
        public bool WorkoutExists(Guid cycleId, int week, int day)
        {
            var path = WorkoutPath(cycleId, week, day);
            return Files.FileExists(path);
        }

        public List<WorkoutHistoryModel> TryLoadAllCycleHistory()
        {
            var list = new List<WorkoutHistoryModel>();
            // This gathers workouts across every cycle folder.
            var loadedConfigs = Files.LoadFromSubDirectories(CycleBasePath, WorkoutExtension);

            if (!loadedConfigs.Any())
                return list;

            foreach (var config in loadedConfigs)
            {
                list.Add(JsonConvert.DeserializeObject<WorkoutHistoryModel>(config));
            }

            return list;
        }

        public List<WorkoutHistoryModel> TryLoadCycleHistory(Guid cycleId)
        {
            // Only this cycle's own folder is read.
            var dir = Path.Combine(CycleBasePath, cycleId.ToString());
            return TryLoadHistoryWithFilter(dir, WorkoutExtension);
        }

        /// <summary>
        /// The filter ".{day}." matches against names like "3.2.workout.welnovo". For day 2 the
        /// filter is ".2.". How the filter is matched is up to LoadFiles, so whether it could also
        /// hit other parts of a name is not shown here.
        /// </summary>
        public List<WorkoutHistoryModel> TryLoadCycleHistoryByDay(Guid cycleId, int day)
        {
            var dir = Path.Combine(CycleBasePath, cycleId.ToString());
            return TryLoadHistoryWithFilter(dir, $".{day}.");
        }

        private List<WorkoutHistoryModel> TryLoadHistoryWithFilter(string dir, string filter)
        {
            var list = new List<WorkoutHistoryModel>();
            var loadedConfigs = Files.LoadFiles(dir, filter);

            if (!loadedConfigs.Any())
                return list;

            foreach (var config in loadedConfigs)
            {
                list.Add(JsonConvert.DeserializeObject<WorkoutHistoryModel>(config));
            }

            return list;
        }

        public WorkoutHistoryModel TryLoadWorkout(Guid cycleId, int week, int day)
        {
            var path = WorkoutPath(cycleId, week, day);
            return TryLoadObject<WorkoutHistoryModel>(path);
        }

        public void SaveWorkout(WorkoutHistoryModel workout)
        {
            // The file is keyed by CycleId, CycleWeek and CycleDay. For example, week 3 day 2 of a
            // cycle is written to "<cycleId>/3.2.workout.welnovo", so a second workout with the
            // same three values writes to the same path.
            var path = WorkoutPath(workout.CycleId, workout.CycleWeek, workout.CycleDay);
            SaveObject(path, workout);
        }

        private string WorkoutPath(Guid cycleId, int week, int day)
        {
            // Workout files share the folder that holds their cycle's own file.
            return Path.Combine(CycleBasePath, cycleId.ToString(), WorkoutFileName(week, day));
        }

        private string WorkoutFileName(int week, int day)
        {
            return $"{week}.{day}.{WorkoutExtension}";
        }
    }
}
