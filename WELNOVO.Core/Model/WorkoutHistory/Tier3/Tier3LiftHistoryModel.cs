using System.Collections.Generic;

namespace WELNOVO.Core.Model.WorkoutHistory.Tier3
{
    public class Tier3LiftHistoryModel
    {
        public string Name { get; set; }
        public int TierNumber { get; set; }
        public int? Order { get; set; }
        public bool IsBodyWeight { get; set; }
        public List<Tier3SetHistoryModel> Sets { get; set; } = new List<Tier3SetHistoryModel>();
    }

    /// <summary>
    /// A max rep set; the lifter enters the weight. RepInfo shows the rep range, e.g. "10-15".
    /// </summary>
    public class Tier3SetHistoryModel
    {
        public double? Weight { get; set; }
        public int? Reps { get; set; }
        public int MinReps { get; set; }
        public int MaxReps { get; set; }
        public string RepInfo { get; set; }
        public bool IsCompleted { get; set; }
    }
}
