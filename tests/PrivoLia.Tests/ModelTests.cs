/*
 * Checks that CycleModel.FromTemplate copies a template's shape into a new cycle. The test builds
 * a two-day, three-week template in memory, with one tier 1, one tier 2 and one tier 3 lift per
 * day. It then compares the cycle's ids, name, week and day counts, day labels and each lift's
 * link back to the template. Nothing is started or stored.
 */
using System;
using System.Linq;
using WELNOVO.Core.Model.Cycle;
using WELNOVO.Core.Model.Template;
using WELNOVO.Core.Model.Template.Tier3;
using Xunit;

namespace PrivoLia.Tests
{
    public class ModelTests
    {
        [Fact]
        public void FromTemplateMakesOneCycleLiftPerTemplateLift()
        {
            var template = new TemplateModel { Name = "Two Day", Weeks = 3 };
            for (int d = 0; d < 2; d++)
            {
                var day = new DayModel();
                day.Lifts.Add(new LiftModel { LiftName = $"T1 {d}", TierNumber = 1 });
                day.Lifts.Add(new LiftModel { LiftName = $"T2 {d}", TierNumber = 2 });
                day.Tier3Lifts.Add(new Tier3LiftModel { LiftName = $"T3 {d}", TierNumber = 3 });
                template.Days.Add(day);
            }

            var cycle = CycleModel.FromTemplate(template);

            Assert.NotEqual(Guid.Empty, cycle.Id);
            Assert.NotEqual(template.Id, cycle.Id);
            // Each call creates a fresh id, so two cycles made from one template never share an
            // id.
            Assert.NotEqual(cycle.Id, CycleModel.FromTemplate(template).Id);
            Assert.Equal(template.Id, cycle.TemplateId);
            // The name is the template name, then " - Cycle ", then today's date as MM/dd.
            Assert.Equal($"Two Day - Cycle {DateTime.Today:MM/dd}", cycle.Name);
            Assert.Equal(3, cycle.WeekCount);
            Assert.Equal(2, cycle.DayCount);
            Assert.Equal(new[] { "Day 1", "Day 2" }, cycle.Days.Select(d => d.DayLabel));
            for (int d = 0; d < 2; d++)
            {
                var lifts = cycle.Days[d].Lifts;
                // Lifts keep the template's order and point back to their template lift through
                // TemplateLiftId. Every training max starts at 0 until the user sets one.
                Assert.Equal(template.Days[d].Lifts.Select(l => (l.Id, l.LiftName, l.TierNumber)), lifts.Select(l => (l.TemplateLiftId, l.Name, l.TierNumber)));
                Assert.All(lifts, l => Assert.Equal(0m, l.TrainingMax));
                var t3 = Assert.Single(cycle.Days[d].Tier3Lifts);
                Assert.Equal((template.Days[d].Tier3Lifts[0].Id, $"T3 {d}", 3), (t3.TemplateLiftId, t3.Name, t3.TierNumber));
            }
        }
    }
}
