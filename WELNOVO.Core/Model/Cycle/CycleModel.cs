/*
 * Builds a cycle from a template and holds the per-cycle copy of its days and lifts. FromTemplate
 * copies the template's Id, week count and day count, then adds one labelled day per template day,
 * each with one lift per template lift and one tier 3 lift per template tier 3 lift. Each copied
 * lift keeps the Id of its template lift in TemplateLiftId. Dates, completion, body weight and
 * training maxes are left at their defaults.
 */
using System;
using System.Collections.Generic;
using WELNOVO.Core.Model.Cycle.Tier3;
using WELNOVO.Core.Model.Template;

namespace WELNOVO.Core.Model.Cycle
{
    /// <summary>
    /// One run of a template, with the lifter's own lift names and training maxes.
    /// </summary>
    public class CycleModel
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public Guid TemplateId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Days holds one week's days, not WeekCount times DayCount: a template of 4 weeks and 3
        /// days gives WeekCount 4, DayCount 3 and 3 entries in Days.
        /// </summary>
        public int WeekCount { get; set; }
        public int DayCount { get; set; }
        public DateTime? FirstDay { get; set; }
        public DateTime? LastDay { get; set; }
        public bool IsCompleted { get; set; }
        public List<CycleDayModel> Days { get; set; } = new List<CycleDayModel>();

        /// <summary>
        /// A new cycle of the template: one day per template day and one lift per template lift,
        /// each with a training max of 0.
        /// </summary>
        public static CycleModel FromTemplate(TemplateModel template)
        {
            var cycle = new CycleModel
            {
                TemplateId = template.Id,
                Name = $"{template.Name} - Cycle {DateTime.Today.ToString("MM/dd")}",
                WeekCount = template.Weeks,
                DayCount = template.Days.Count
            };

            for (int i = 0; i < template.Days.Count; i++)
            {
                // The label is one-based: template day index 0 gives "Day 1".
                var day = new CycleDayModel { DayLabel = $"Day {i + 1}" };

                foreach (var lift in template.Days[i].Lifts)
                    day.Lifts.Add(new CycleLiftModel { TemplateLiftId = lift.Id, Name = lift.LiftName, TierNumber = lift.TierNumber });

                foreach (var lift in template.Days[i].Tier3Lifts)
                    day.Tier3Lifts.Add(new Tier3CycleLiftModel { TemplateLiftId = lift.Id, Name = lift.LiftName, TierNumber = lift.TierNumber });

                cycle.Days.Add(day);
            }

            return cycle;
        }
    }

    public class CycleDayModel
    {
        public string DayLabel { get; set; }
        public List<CycleLiftModel> Lifts { get; set; } = new List<CycleLiftModel>();
        public List<Tier3CycleLiftModel> Tier3Lifts { get; set; } = new List<Tier3CycleLiftModel>();
    }

    public class CycleLiftModel
    {
        public Guid TemplateLiftId { get; set; }
        public string Name { get; set; }
        public int TierNumber { get; set; }
        public bool IsBodyWeight { get; set; }
        public decimal TrainingMax { get; set; }
    }
}
