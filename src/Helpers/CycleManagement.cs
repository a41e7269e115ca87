using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using WELNOVO.Core.Model.Cycle;
using WELNOVO.Core.Model.Template;
using WELNOVO.Core.Model.WorkoutHistory;
using WELNOVO.Core.Model.WorkoutHistory.Tier3;
using PrivoLia.ObnoxiousCrossPlatformInterfaces;
using Xamarin.Forms;

namespace PrivoLia.Helpers
{
    /// <summary>
    /// Cycle logic over the stored templates, cycles and workouts. A workout slot is a zero-based
    /// (day, week) pair; past the last slot the pair is (-1, -1). Slot (day d, week w) falls
    /// 7 * w + d days after slot (0, 0).
    /// </summary>
    public class CycleManagement
    {
        public List<TemplateModel> GetAllTemplates()
        {
            return Globals.DataManager.TryLoadAllTemplates().OrderBy(t => t.Name).ToList();
        }

        public TemplateModel GetTemplateById(Guid templateId)
        {
            return Globals.DataManager.TryLoadTemplate(templateId);
        }

        public List<CycleModel> GetAllCycles()
        {
            return Globals.DataManager.TryLoadAllCycles();
        }

        public CycleModel GetCycleById(Guid cycleId)
        {
            return Globals.DataManager.TryLoadCycle(cycleId);
        }

        public List<WorkoutHistoryModel> GetCycleHistory(Guid cycleId)
        {
            return Globals.DataManager.TryLoadCycleHistory(cycleId);
        }

        public List<WorkoutHistoryModel> GetAllCycleHistory()
        {
            return Globals.DataManager.TryLoadAllCycleHistory();
        }

        public bool WorkoutHistoryExists(Guid cycleId, int day, int week)
        {
            return Globals.DataManager.WorkoutExists(cycleId, week, day);
        }

        /// <summary>
        /// The slot after the furthest logged one; (0, 0) with nothing logged, and (-1, -1) once
        /// the cycle is completed or its last slot is logged.
        /// </summary>
        public Tuple<int, int> GetTodayWorkout(Guid cycleId)
        {
            var cycle = GetCycleById(cycleId);
            if (cycle == null || cycle.IsCompleted)
                return new Tuple<int, int>(-1, -1);

            var furthest = GetCycleHistory(cycleId).OrderBy(w => w.CycleWeek).ThenBy(w => w.CycleDay).LastOrDefault();
            if (furthest == null)
                return new Tuple<int, int>(0, 0);

            return NextSlot(furthest.CycleDay, furthest.CycleWeek, cycle.DayCount, cycle.WeekCount);
        }

        /// <summary>
        /// Takes the week first. Returns the slot after (day, week) as (day, week).
        /// </summary>
        public Tuple<int, int> GetNextWorkoutDay(Guid templateId, int week, int day)
        {
            var template = GetTemplateById(templateId);
            if (template == null)
                return new Tuple<int, int>(-1, -1);

            return NextSlot(day, week, template.Days.Count, template.Weeks);
        }

        private Tuple<int, int> NextSlot(int day, int week, int dayCount, int weekCount)
        {
            if (day < 0 || week < 0)
                return new Tuple<int, int>(-1, -1);

            if (++day >= dayCount)
            {
                day = 0;
                week++;
            }

            return week < weekCount ? new Tuple<int, int>(day, week) : new Tuple<int, int>(-1, -1);
        }

        /// <summary>
        /// A logged slot keeps its own date; any other slot is dated from the latest logged
        /// workout of the cycle, or from today for slot (0, 0) when nothing is logged.
        /// </summary>
        public DateTime GetWorkoutDate(Guid cycleId, int day, int week)
        {
            var history = GetCycleHistory(cycleId);
            var logged = history.FirstOrDefault(w => w.CycleDay == day && w.CycleWeek == week && w.Date.HasValue);
            if (logged != null)
                return logged.Date.Value.Date;

            return GetWorkoutDate(history.Where(w => w.Date.HasValue).OrderBy(w => w.Date).LastOrDefault(), day, week);
        }

        public DateTime GetWorkoutDate(WorkoutHistoryModel lastWorkout, int day, int week)
        {
            if (lastWorkout == null)
                return DateTime.Today.AddDays(week * 7 + day);

            var daysAfterLast = (week * 7 + day) - (lastWorkout.CycleWeek * 7 + lastWorkout.CycleDay);
            return lastWorkout.Date.Value.Date.AddDays(daysAfterLast);
        }

        /// <summary>
        /// A logged workout as it was stored, else a new one for the slot with each set's weight
        /// worked out from the training max. Error is set when the slot can't be built.
        /// </summary>
        public WorkoutHistoryModel GetWorkout(Guid templateId, Guid cycleId, int day, int week)
        {
            var logged = Globals.DataManager.TryLoadWorkout(cycleId, week, day);
            if (logged != null)
                return logged;

            var workout = new WorkoutHistoryModel { CycleId = cycleId, CycleDay = day, CycleWeek = week };
            var template = GetTemplateById(templateId);
            var cycle = GetCycleById(cycleId);

            if (template == null)
                workout.Error = "The template of this Cycle could not be found.";
            else if (cycle == null)
                workout.Error = "The Cycle could not be found.";
            else if (day < 0 || week < 0 || day >= cycle.Days.Count || day >= template.Days.Count || week >= cycle.WeekCount || week >= template.Weeks)
                workout.Error = $"Week {week + 1}, Day {day + 1} is not part of this Cycle.";

            if (!string.IsNullOrEmpty(workout.Error))
                return workout;

            workout.Date = GetWorkoutDate(cycleId, day, week);

            foreach (var lift in cycle.Days[day].Lifts)
            {
                var templateLift = template.Days[day].Lifts.FirstOrDefault(l => l.Id == lift.TemplateLiftId);
                if (templateLift == null)
                    continue;

                var liftHistory = new LiftHistoryModel { Name = lift.Name, TierNumber = lift.TierNumber, IsBodyWeight = lift.IsBodyWeight, Order = templateLift.Order };
                var trainingMax = (double)lift.TrainingMax;

                foreach (var set in templateLift.Weeks.ElementAtOrDefault(week)?.Sets ?? new List<SetModel>())
                {
                    liftHistory.Sets.Add(new SetHistoryModel
                    {
                        TrainingMax = trainingMax,
                        Percentage = set.Percentage,
                        Weight = RoundWeight(trainingMax * set.Percentage / 100),
                        TargetReps = set.Reps,
                        IsAMRAP = set.IsAMRAP
                    });
                }

                workout.Lifts.Add(liftHistory);
            }

            foreach (var lift in cycle.Days[day].Tier3Lifts)
            {
                var templateLift = template.Days[day].Tier3Lifts.FirstOrDefault(l => l.Id == lift.TemplateLiftId);
                if (templateLift == null)
                    continue;

                var liftHistory = new Tier3LiftHistoryModel { Name = lift.Name, TierNumber = lift.TierNumber, IsBodyWeight = lift.IsBodyWeight, Order = templateLift.Order };

                foreach (var set in templateLift.Weeks.ElementAtOrDefault(week)?.Sets ?? new List<WELNOVO.Core.Model.Template.Tier3.Tier3SetModel>())
                    liftHistory.Sets.Add(new Tier3SetHistoryModel { MinReps = set.MinReps, MaxReps = set.MaxReps, RepInfo = $"{set.MinReps}-{set.MaxReps}" });

                workout.Tier3Lifts.Add(liftHistory);
            }

            return workout;
        }

        /// <summary>
        /// Rounds to the nearest multiple of the rounding setting, halves going up.
        /// </summary>
        private double RoundWeight(double weight)
        {
            var nearest = AppSettings.RoundToNearest;
            return Math.Round(weight / nearest, MidpointRounding.AwayFromZero) * nearest;
        }

        /// <summary>
        /// The last finished tier 3 workout of each lift name is kept as text in app storage.
        /// </summary>
        public string GetLastT3Workout(string name)
        {
            string text;
            return LoadLastT3Workouts().TryGetValue(name ?? "", out text) ? text : null;
        }

        public void SetLastT3Workout(string name, string text)
        {
            var workouts = LoadLastT3Workouts();
            workouts[name ?? ""] = text;
            DependencyService.Get<IFileManagement>().SaveToFile(LastT3WorkoutsPath, JsonConvert.SerializeObject(workouts));
        }

        private string LastT3WorkoutsPath
        {
            get { return Path.Combine(DependencyService.Get<IFileManagement>().AppStoragePath(), "tier3history.json"); }
        }

        private Dictionary<string, string> LoadLastT3Workouts()
        {
            var text = DependencyService.Get<IFileManagement>().LoadFromFile(LastT3WorkoutsPath);
            return string.IsNullOrEmpty(text) ? new Dictionary<string, string>() : JsonConvert.DeserializeObject<Dictionary<string, string>>(text);
        }
    }
}
