/*
 * Keeps the app's settings as keys of one JSON object in settings.json under app storage. Every
 * getter calls Load, which reads and parses the whole file, and returns the stored value converted
 * to the asked type, or the default when the key is absent. Every setter loads the file, replaces
 * one key and writes the whole object back, so the other keys survive. The active cycle is stored
 * only as its Id and is resolved through Globals.DataManager on each read. The colour fields are
 * fixed values that the converters return.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using WELNOVO.Core.Model.Cycle;
using PrivoLia.ObnoxiousCrossPlatformInterfaces;
using Xamarin.Forms;

namespace PrivoLia.Helpers
{
    /// <summary>
    /// App settings, kept in one small JSON file in app storage. Each read loads the file and each
    /// set writes it, so values last across restarts.
    /// </summary>
    public static class AppSettings
    {
        public static readonly Color PrettyBlueColor = Color.FromHex("#2491F9");
        public static readonly Color PrettyGreenColor = Color.FromHex("#32CD32");
        public static readonly Color DarkGrayColor = Color.FromHex("#303030");
        public static readonly Color TanColor = Color.FromHex("#D2B48C");
        public static readonly Color Tier1Color = Color.FromHex("#F9A224");
        public static readonly Color Tier2Color = Color.FromHex("#32CD32");
        public static readonly Color Tier3Color = Color.FromHex("#B469FF");

        private static string SettingsPath
        {
            get { return Path.Combine(DependencyService.Get<IFileManagement>().AppStoragePath(), "settings.json"); }
        }

        private static JObject Load()
        {
            var text = DependencyService.Get<IFileManagement>().LoadFromFile(SettingsPath);
            // A missing file, for which LoadFromFile returns null, or an empty file gives an empty
            // object, so every getter falls back to its default; text that is not valid JSON makes
            // JObject.Parse throw.
            return string.IsNullOrEmpty(text) ? new JObject() : JObject.Parse(text);
        }

        private static T Get<T>(string key, T defaultValue)
        {
            var token = Load()[key];
            // The token is null only when the key is absent. A key that was set to null holds a
            // JSON null token, so it does not fall back to the default, and for Guid? it reads
            // back as null.
            return token == null ? defaultValue : token.ToObject<T>();
        }

        private static void Set<T>(string key, T value)
        {
            var settings = Load();
            // A null value is written as an explicit JSON null because JToken.FromObject needs an
            // object to convert.
            settings[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
            DependencyService.Get<IFileManagement>().SaveToFile(SettingsPath, settings.ToString());
        }

        /// <summary>
        /// Only the cycle's Id is kept; the cycle itself is loaded from storage on each read.
        /// </summary>
        public static CycleModel ActiveCycle
        {
            get
            {
                // When no cycle Id is stored, this returns null without reading any cycle from
                // storage.
                var id = Get<Guid?>("ActiveCycleId", null);
                return id.HasValue ? Globals.DataManager.TryLoadCycle(id.Value) : null;
            }
            // Only the Id is written; changes made to the cycle object are not saved by this
            // setter.
            set { Set("ActiveCycleId", value?.Id); }
        }

        /// <summary>
        /// The keys come from nameof, so renaming a property changes its key and the value saved
        /// under the old name is no longer read.
        /// </summary>
        public static bool HasCycles { get { return Get(nameof(HasCycles), false); } set { Set(nameof(HasCycles), value); } }
        public static bool UsePounds { get { return Get(nameof(UsePounds), true); } set { Set(nameof(UsePounds), value); } }
        /// <summary>
        /// CycleManagement rounds weights to this step: 187.5 with the default 5 gives 187.5 / 5 =
        /// 37.5, rounded away from zero to 38, then 38 × 5 = 190.
        /// </summary>
        public static double RoundToNearest { get { return Get(nameof(RoundToNearest), 5d); } set { Set(nameof(RoundToNearest), value); } }
        public static bool LimitEvalToCompletedCycles { get { return Get(nameof(LimitEvalToCompletedCycles), false); } set { Set(nameof(LimitEvalToCompletedCycles), value); } }
        public static bool UseCustomPlates { get { return Get(nameof(UseCustomPlates), false); } set { Set(nameof(UseCustomPlates), value); } }

        /// <summary>
        /// Pairs owned of each plate, by plate weight; App loads it into Globals.CustomPlates.
        /// </summary>
        public static Dictionary<double, int> CustomPlates
        {
            // The default is a new empty dictionary on every read, so with custom plates on and
            // none saved, WeightMath finds no pairs owned and reports the whole per-side weight as
            // unloadable.
            get { return Get(nameof(CustomPlates), new Dictionary<double, int>()); }
            set { Set(nameof(CustomPlates), value); }
        }

        public static bool HasInstalledUHF5 { get { return Get(nameof(HasInstalledUHF5), false); } set { Set(nameof(HasInstalledUHF5), value); } }
        public static bool HasInstalledUHF9 { get { return Get(nameof(HasInstalledUHF9), false); } set { Set(nameof(HasInstalledUHF9), value); } }
        public static bool HasInstalledJTAB { get { return Get(nameof(HasInstalledJTAB), false); } set { Set(nameof(HasInstalledJTAB), value); } }
        public static bool HasInstalledJTCD { get { return Get(nameof(HasInstalledJTCD), false); } set { Set(nameof(HasInstalledJTCD), value); } }
        public static bool HasInstalledRippler { get { return Get(nameof(HasInstalledRippler), false); } set { Set(nameof(HasInstalledRippler), value); } }
        public static bool HasMigratedLegacyData { get { return Get(nameof(HasMigratedLegacyData), false); } set { Set(nameof(HasMigratedLegacyData), value); } }

        public static bool ShouldRefreshWorkoutPage { get { return Get(nameof(ShouldRefreshWorkoutPage), false); } set { Set(nameof(ShouldRefreshWorkoutPage), value); } }
        public static bool HasUsedTier3History { get { return Get(nameof(HasUsedTier3History), false); } set { Set(nameof(HasUsedTier3History), value); } }
        public static bool HasSeenAutoSaveTip { get { return Get(nameof(HasSeenAutoSaveTip), false); } set { Set(nameof(HasSeenAutoSaveTip), value); } }
        public static bool HasUsedPlateCalc { get { return Get(nameof(HasUsedPlateCalc), false); } set { Set(nameof(HasUsedPlateCalc), value); } }
        public static int LastWorkoutCycleWeek { get { return Get(nameof(LastWorkoutCycleWeek), 0); } set { Set(nameof(LastWorkoutCycleWeek), value); } }
        public static int LastWorkoutCycleDay { get { return Get(nameof(LastWorkoutCycleDay), 0); } set { Set(nameof(LastWorkoutCycleDay), value); } }
    }
}
