/*
 * Builds per-cycle training statistics from logged workouts: tiered AMRAP or best-rep set results,
 * and per-lift weight and rep volumes. RunCycleAnalysis walks the workouts of the chosen cycles in
 * date order and sends each set to AddSet, which files it under its tier and lift name. Each
 * lift's logged sets go to AddVolume, which adds one point for that date. Each run rebuilds every
 * collection, so the results describe only the last call's cycles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrivoLia.Helpers;

namespace PrivoLia.ViewModel
{
    /// <summary>
    /// AMRAP and max rep set results and volumes of the logged workouts of chosen cycles.
    /// </summary>
    public class CycleEvaluationViewModel : BaseViewModel
    {
        public List<LiftSummaryViewModel> T1AmrapSummary { get; set; } = new List<LiftSummaryViewModel>();
        public List<LiftSummaryViewModel> T2AmrapSummary { get; set; } = new List<LiftSummaryViewModel>();
        public List<LiftSummaryViewModel> T3AmrapSummary { get; set; } = new List<LiftSummaryViewModel>();

        /// <summary>
        /// By lift name: weight x reps of each workout's logged sets.
        /// </summary>
        public Dictionary<string, List<VolumeSummaryViewModel>> VolumeSummary { get; set; } = new Dictionary<string, List<VolumeSummaryViewModel>>();

        /// <summary>
        /// By lift name: reps of each workout's logged sets.
        /// </summary>
        public Dictionary<string, List<VolumeSummaryViewModel>> RepVolumeSummary { get; set; } = new Dictionary<string, List<VolumeSummaryViewModel>>();

        public void RunCycleAnalysis(List<Guid> cycleIds)
        {
            // New instances replace the old ones, so a repeated run does not add onto earlier
            // results; anything still holding the previous lists keeps the old data.
            T1AmrapSummary = new List<LiftSummaryViewModel>();
            T2AmrapSummary = new List<LiftSummaryViewModel>();
            T3AmrapSummary = new List<LiftSummaryViewModel>();
            VolumeSummary = new Dictionary<string, List<VolumeSummaryViewModel>>();
            RepVolumeSummary = new Dictionary<string, List<VolumeSummaryViewModel>>();

            // Distinct stops a repeated id from counting its workouts twice. Undated workouts are
            // dropped. The sort makes every summary list chronological; OrderBy is stable, so
            // workouts on the same date keep their cycle order.
            var workouts = cycleIds.Distinct()
                .SelectMany(id => Globals.CycleManager.GetCycleHistory(id))
                .Where(w => w.Date.HasValue)
                .OrderBy(w => w.Date);

            foreach (var workout in workouts)
            {
                var date = workout.Date.Value;

                foreach (var lift in workout.Lifts)
                {
                    // Only AMRAP sets with logged reps become result points; other sets still
                    // count toward volume below.
                    foreach (var set in lift.Sets.Where(s => s.IsAMRAP && s.Reps.HasValue))
                        AddSet(lift.TierNumber, lift.Name, new SetSummaryViewModel { Date = date, Weight = set.Weight, Reps = set.Reps.Value, Goal = set.TargetReps, Percent = set.PercentInfo });

                    // Volume counts every logged set of the lift, AMRAP or not.
                    AddVolume(lift.Name, date, lift.Sets.Where(s => s.Reps.HasValue).Select(s => (s.Weight, s.Reps.Value)).ToList());
                }

                foreach (var lift in workout.Tier3Lifts)
                {
                    // Tier 3 weights may be null and are counted as 0 here and below.
                    var logged = lift.Sets.Where(s => s.Reps.HasValue).ToList();
                    // The set with the most reps is the lift's result; on a tie the first one
                    // logged wins, because OrderByDescending is stable. Its goal is the set's
                    // minimum reps.
                    var best = logged.OrderByDescending(s => s.Reps).FirstOrDefault();
                    if (best != null)
                        AddSet(lift.TierNumber, lift.Name, new SetSummaryViewModel { Date = date, Weight = best.Weight ?? 0, Reps = best.Reps.Value, Goal = best.MinReps });

                    // A name that appears in both Lifts and Tier3Lifts of one workout adds two
                    // points for the same date to one volume list.
                    AddVolume(lift.Name, date, logged.Select(s => (s.Weight ?? 0, s.Reps.Value)).ToList());
                }
            }
        }

        /// <summary>
        /// A tier outside 1 to 3 is dropped silently. Within a tier, lifts are grouped by exact
        /// name in order of first appearance; the same name in another tier gets its own entry.
        /// </summary>
        private void AddSet(int tier, string liftName, SetSummaryViewModel set)
        {
            var summary = tier == 1 ? T1AmrapSummary : tier == 2 ? T2AmrapSummary : tier == 3 ? T3AmrapSummary : null;
            if (summary == null)
                return;

            var lift = summary.FirstOrDefault(l => l.LiftName == liftName);
            if (lift == null)
            {
                lift = new LiftSummaryViewModel { LiftName = liftName, TierNumber = tier };
                summary.Add(lift);
            }

            lift.Sets.Add(set);
        }

        /// <summary>
        /// One workout's volume of a lift from its logged sets; a lift with none adds nothing.
        /// </summary>
        private void AddVolume(string liftName, DateTime date, List<(double Weight, int Reps)> logged)
        {
            // An empty list adds no zero point and creates no key.
            if (!logged.Any())
                return;

            // Both dictionaries get their keys together, so checking only VolumeSummary is enough.
            if (!VolumeSummary.ContainsKey(liftName))
            {
                VolumeSummary[liftName] = new List<VolumeSummaryViewModel>();
                RepVolumeSummary[liftName] = new List<VolumeSummaryViewModel>();
            }

            // Example: sets of 100x5, 100x5 and 100x8 give a volume of 1800 and 18 reps.
            VolumeSummary[liftName].Add(new VolumeSummaryViewModel { Date = date, TotalVolume = logged.Sum(s => s.Weight * s.Reps) });
            RepVolumeSummary[liftName].Add(new VolumeSummaryViewModel { Date = date, TotalVolume = logged.Sum(s => s.Reps) });
        }
    }

    /// <summary>
    /// One lift of one tier, with its result sets in date order.
    /// </summary>
    public class LiftSummaryViewModel
    {
        public string LiftName { get; set; }
        public int TierNumber { get; set; }
        public List<SetSummaryViewModel> Sets { get; set; } = new List<SetSummaryViewModel>();
    }

    /// <summary>
    /// One AMRAP or max rep set. Goal is the target reps, or a max rep set's minimum.
    /// </summary>
    public class SetSummaryViewModel
    {
        public DateTime Date { get; set; }
        public double Weight { get; set; }
        public int Reps { get; set; }
        public int Goal { get; set; }
        public string Percent { get; set; }

        /// <summary>
        /// Reps over the goal; negative when short.
        /// </summary>
        public int RepDifference
        {
            get { return Reps - Goal; }
        }

        public string RepDifferenceString
        {
            // Example: 8 reps against a goal of 5 gives "+3", 5 gives "0" and 3 gives "-2".
            get { return RepDifference > 0 ? $"+{RepDifference}" : RepDifference.ToString(); }
        }

        /// <summary>
        /// The Epley estimate, weight x (1 + reps / 30); one rep is the weight itself.
        /// </summary>
        public double Est1RM
        {
            // Example: 100 for 5 reps gives 100 x (1 + 5/30) = 116.67, rounded to 116.7. Zero or
            // one rep returns the weight unchanged.
            get { return Reps <= 1 ? Weight : Math.Round(Weight * (1 + Reps / 30d), 1); }
        }
    }

    public class VolumeSummaryViewModel
    {
        public DateTime Date { get; set; }
        public double TotalVolume { get; set; }
    }
}
