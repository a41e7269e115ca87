/*
 * Tests the cycle evaluation feature from set-up to output. Each test builds logged cycles, moves
 * through the screens by tapping labels, and checks either the screen text or the summaries on
 * CycleEvaluationViewModel. StartWithLoggedCycles sets up two cycles and opens the Cycle
 * Evaluation tool, and the first two tests start from there. The third test saves its own workout
 * and calls RunCycleAnalysis directly. Expected dates are built from DateTime.Today, so the
 * asserted rows hold whatever day the tests run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrivoLia.Helpers;
using PrivoLia.ViewModel;
using Xunit;

namespace PrivoLia.Tests
{
    public class EvaluationTests : AppTest
    {
        /// <summary>
        /// Formats the date a given number of days before today as two-digit month and day, the way
        /// the evaluation rows print it; for example, 3 gives the date three days back.
        /// </summary>
        private string Day(int daysAgo) => $"{DateTime.Today.AddDays(-daysAgo):MM/dd}";

        /// <summary>Two cycles: JT2-AB with both days of week 1 logged, UHF 5 Week with day 1.</summary>
        private (Guid Active, Guid Other) StartWithLoggedCycles()
        {
            var active = StartWithCycle(logged: new[] { (0, 0, 3), (1, 0, 2) });
            var other = NewCycle("UHF 5 Week", 100);
            // The second cycle gets one day logged, yesterday. This is the Day(1) row that appears
            // only when all cycles are evaluated.
            Log(other, 0, 0, DateTime.Today.AddDays(-1));
            // Leaves the app on the Cycle Evaluation screen, which is where both callers continue.
            CycleTool("Cycle Evaluation");
            return (active.Id, other.Id);
        }

        [Fact]
        public void EvaluationListsEachTiersLiftsAndTheirSets()
        {
            var active = StartWithLoggedCycles().Active;
            // Choosing the active cycle by name limits the evaluation to its own workouts, so
            // Squat shows only the Day(3) set until All is chosen below.
            Tap(Globals.CycleManager.GetCycleById(active).Name);
            Tap("Go");
            Tap("Tier 1 - AMRAP / MRS");
            Assert.Contains("[2] Overhead Press - 1 set included >", Screen);
            Tap("Squat");
            // The estimate 197.3 matches 160 × (1 + 7/30) rounded to one decimal place; 98.7 on
            // the later row matches the same ratio applied to 80.
            Assert.Contains($"{Day(3)}  160  7  +2  80%  197.3", Screen);
            Do("back");
            Do("back");
            Tap("Tier 3 - MRS");
            Assert.Contains("[2] Lat Pulldown - 1 set included >", Screen);
            Assert.Contains("[3] Leg Press - 1 set included >", Screen);
            Do("back");
            Do("back");

            // All includes the second cycle, so Squat now counts two sets, listed oldest first.
            Tap("All");
            Tap("Go");
            Tap("Tier 1 - AMRAP / MRS");
            Tap("Squat - 2 sets included");
            Assert.Contains($"{Day(3)}  160  7  +2  80%  197.3\n{Day(1)}  80  7  +2  80%  98.7", Screen);
            Do("back");
            // After the first toggle is flipped, the same two rows come back newest first.
            Do("toggle 1");
            Tap("Squat - 2 sets included");
            Assert.Contains($"{Day(1)}  80  7  +2  80%  98.7\n{Day(3)}  160  7  +2  80%  197.3", Screen);
        }

        [Fact]
        public void GraphsShowRepMaxesAndVolumes()
        {
            StartWithLoggedCycles();
            Tap("All");
            Tap("Go");

            Tap("Graph: Lift Rep Maxes");
            Tap("Squat");
            // Selects the third entry of the picker found by the "picker" label before drawing the
            // rep-max graph.
            Do($"pick {Phone.Find("picker")} 2");
            Tap("Show Graph");
            Assert.Contains($"Squat: {DateTime.Today.AddDays(-3):M/d}=169.1, {DateTime.Today.AddDays(-1):M/d}=84.6", Screen);
            Do("back");
            Do("back");

            Tap("Graph: Lift Volume -");
            Tap("Leg Press");
            Tap("Show Graph");
            Assert.Contains($"Leg Press: {DateTime.Today.AddDays(-3):M/d}=1650", Screen);
            Do("back");
            Do("back");

            Tap("Graph: Lift Volume (Reps)");
            Tap("Squat");
            Tap("Show Graph");
            Assert.Contains($"Squat: {DateTime.Today.AddDays(-3):M/d}=17", Screen);
        }

        [Fact]
        public void OnlyAmrapSetsAndLoggedSetsCount()
        {
            var cycle = StartWithCycle();
            var workout = Log(cycle, 0, 0, DateTime.Today);
            // Clearing Reps on the first set of the first main lift and of the first tier 3 lift
            // turns them back into unlogged sets. Saving before the analysis runs lets it read the
            // changed workout.
            workout.Lifts[0].Sets[0].Reps = null;
            workout.Tier3Lifts[0].Sets[0].Reps = null;
            Globals.DataManager.SaveWorkout(workout);

            var evaluation = new CycleEvaluationViewModel();
            evaluation.RunCycleAnalysis(new List<Guid> { Guid.Empty, cycle.Id });

            // No tier 2 AMRAP set survives, and exactly one tier 1 and one tier 3 AMRAP set
            // remain. Weight volume is weight times 12 counted reps, and rep volume is those same
            // 12 reps with no weight.
            Assert.Empty(evaluation.T2AmrapSummary);
            Assert.Single(Assert.Single(evaluation.T1AmrapSummary).Sets);
            Assert.Equal(160 * 12, evaluation.VolumeSummary["Squat"].Single().TotalVolume);
            Assert.Equal(12, evaluation.RepVolumeSummary["Squat"].Single().TotalVolume);
            Assert.Equal(50 * 22, evaluation.VolumeSummary["Leg Press"].Single().TotalVolume);
            Assert.Equal(11, Assert.Single(evaluation.T3AmrapSummary).Sets.Single().Reps);
        }
    }
}
