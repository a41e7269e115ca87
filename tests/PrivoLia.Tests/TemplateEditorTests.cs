/*
 * Drives the template editor by field index and button label. One test builds a one-day, two-week
 * template, saves it, and starts a cycle from it. Another checks the limit on the number of days,
 * and a theory checks the name and week count that creating a template requires. The saved
 * template is read back from Globals.CycleManager and checked set by set.
 */
using System.Linq;
using PrivoLia.Helpers;
using Xunit;

namespace PrivoLia.Tests
{
    public class TemplateEditorTests : AppTest
    {
        [Fact]
        public void TemplateIsMadeSavedAndStartsACycle()
        {
            Start();
            CycleTool("Template Editor");
            Type(1, "My Plan");
            Type(2, "2");
            Tap("Create Template");
            Tap("Add Day");
            Tap("Add Lift");

            // Fills in the first lift. The asserts below show the result: week 1 has three sets of
            // 5 at 80% with only the last one AMRAP, and week 2 has two sets of 3 at 85.5%, both
            // AMRAP.
            Do("4");
            Type(1, "Squat");
            Type(3, "3");
            Type(4, "5");
            Type(5, "80");
            Do("pick 6 1");
            Type(7, "2");
            Type(8, "3");
            Type(9, "85.5");
            Do("pick 10 2");
            Do("back");
            Do("6");
            Assert.Contains("Sets  Reps  Max Reps", Screen);
            Type(3, "3");
            Type(4, "10");
            Type(5, "15");
            Do("back");
            // Toggling the same switch twice leaves no net change. The Tier 2 lift ends with no
            // sets in week 1.
            Do("5");
            Do("toggle 2");
            Do("toggle 2");
            Do("pick 6 1");
            Do("back");
            // The third lift gets two sets that keep 0 percent and 0 reps.
            Do("7");
            Type(3, "2");
            Do("back");

            Do("9");
            Do("Delete");
            Tap("Save");
            Assert.Equal("Saved!", Phone.PendingAlert.Title);
            Do("OK");

            var template = Globals.CycleManager.GetAllTemplates().Single(t => t.Name == "My Plan");
            // Six distinct ids means the five bundled templates plus this one, so saving added a
            // template and did not overwrite one.
            Assert.Equal(6, Globals.CycleManager.GetAllTemplates().Select(t => t.Id).Distinct().Count());
            Assert.Equal(2, template.Weeks);
            var day = Assert.Single(template.Days);
            Assert.Equal(new[] { "Squat", "Tier 2 Lift", "New Lift" }, day.Lifts.Select(l => l.LiftName));
            var squat = day.Lifts[0].Weeks;
            Assert.Equal(new[] { (80d, 5, false), (80d, 5, false), (80d, 5, true) }, squat[0].Sets.Select(s => (s.Percentage, s.Reps, s.IsAMRAP)));
            Assert.Equal(new[] { (85.5, 3, true), (85.5, 3, true) }, squat[1].Sets.Select(s => (s.Percentage, s.Reps, s.IsAMRAP)));
            Assert.Empty(day.Lifts[1].Weeks[0].Sets);
            Assert.Equal(new[] { (0d, 0), (0d, 0) }, day.Lifts[2].Weeks[0].Sets.Select(s => (s.Percentage, s.Reps)));
            var tier3 = Assert.Single(day.Tier3Lifts);
            Assert.Equal(new[] { (10, 15), (10, 15), (10, 15) }, tier3.Weeks[0].Sets.Select(s => (s.MinReps, s.MaxReps)));

            Menu("My Workout");
            Tap("Tap here");
            Tap("My Plan");
            // Entering a squat training max of 200 makes the first set 160 lbs, which is 80% of
            // it.
            Type(4, "200");
            Tap("Save");
            Do("Go to My Workout");
            Assert.Contains("[2] 160 lbs (hold)  [3] \"\"  [4] 5  80%", Screen);
            Assert.Contains("Tier 3 Lift  (MRS)", Screen);
        }

        [Fact]
        public void DeletingOneOfSevenDaysLetsADayBeAddedAgain()
        {
            Start();
            CycleTool("Template Editor");
            Type(1, "My Plan");
            Tap("Create Template");
            for (int i = 1; i < 7; i++)
                Tap("Add Day");
            // Once the day limit is reached the Add Day button disappears, and deleting a day
            // brings it back.
            Assert.DoesNotContain("<Add Day>", Screen);
            Tap("x");
            Do("Delete");
            Assert.Contains("<Add Day>", Screen);
        }

        [Theory]
        [InlineData("", "5")]
        [InlineData("My Plan", "0")]
        [InlineData("My Plan", "13")]
        public void CreateTemplateNeedsANameAndOneToTwelveWeeks(string name, string weeks)
        {
            Start();
            CycleTool("Template Editor");
            Type(1, name);
            Type(2, weeks);
            // An empty name, 0 weeks or 13 weeks each leave creation disabled, so weeks must fall
            // between 1 and 12.
            Assert.Contains("<Create Template> (disabled)", Screen);
        }
    }
}
