using System;
using System.Collections.Generic;
using WELNOVO.Core.Model.Template.Tier3;

namespace WELNOVO.Core.Model.Template
{
    /// <summary>
    /// A training template: a number of weeks and the days that repeat each week.
    /// </summary>
    public class TemplateModel
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public int Weeks { get; set; }
        public List<DayModel> Days { get; set; } = new List<DayModel>();
    }

    public class DayModel
    {
        public List<LiftModel> Lifts { get; set; } = new List<LiftModel>();
        public List<Tier3LiftModel> Tier3Lifts { get; set; } = new List<Tier3LiftModel>();
    }

    /// <summary>
    /// A lift worked from a training max, with one list of sets per template week.
    /// </summary>
    public class LiftModel
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string LiftName { get; set; }
        public int TierNumber { get; set; }
        public int? Order { get; set; }
        public List<SetListModel> Weeks { get; set; } = new List<SetListModel>();
    }

    public class SetListModel
    {
        public List<SetModel> Sets { get; set; } = new List<SetModel>();
    }

    /// <summary>
    /// Percentage is of the training max, in percent (85 means 85%).
    /// </summary>
    public class SetModel
    {
        public double Percentage { get; set; }
        public int Reps { get; set; }
        public bool IsAMRAP { get; set; }
    }
}
