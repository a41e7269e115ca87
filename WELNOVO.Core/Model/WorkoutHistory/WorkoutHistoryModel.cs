using System;
using System.Collections.Generic;
using WELNOVO.Core.Model.WorkoutHistory.Tier3;

namespace WELNOVO.Core.Model.WorkoutHistory
{
    /// <summary>
    /// One workout of a cycle, at a zero-based week and day. Error is set instead of lifts when
    /// the workout could not be built.
    /// </summary>
    public class WorkoutHistoryModel
    {
        public Guid CycleId { get; set; }
        public int CycleWeek { get; set; }
        public int CycleDay { get; set; }
        public DateTime? Date { get; set; }
        public DateTime? Started { get; set; }
        public DateTime? LastSave { get; set; }
        public string Error { get; set; }
        public List<LiftHistoryModel> Lifts { get; set; } = new List<LiftHistoryModel>();
        public List<Tier3LiftHistoryModel> Tier3Lifts { get; set; } = new List<Tier3LiftHistoryModel>();
    }

    public class LiftHistoryModel
    {
        public string Name { get; set; }
        public int TierNumber { get; set; }
        public int? Order { get; set; }
        public bool IsBodyWeight { get; set; }
        public List<SetHistoryModel> Sets { get; set; } = new List<SetHistoryModel>();
    }

    /// <summary>
    /// Percentage is of TrainingMax, in percent; Reps stays null until the set is logged.
    /// </summary>
    public class SetHistoryModel
    {
        public double TrainingMax { get; set; }
        public double Percentage { get; set; }
        public double Weight { get; set; }
        public int TargetReps { get; set; }
        public int? Reps { get; set; }
        public bool IsAMRAP { get; set; }
        public bool IsCompleted { get; set; }

        public string PercentInfo
        {
            get { return $"{Percentage}%"; }
        }
    }
}
