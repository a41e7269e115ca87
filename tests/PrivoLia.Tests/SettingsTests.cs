/*
 * Tests the settings that persist across restarts, the My Workout weight editor, and
 * WeightMath.PlatesToUse, which breaks a weight into plates per side. Tests find controls by their
 * visible text with Phone.Find, act on those indexes, and read the results from AppSettings,
 * Globals.CustomPlates, the screen text or the last alert. The first test calls Start twice, so
 * the second launch must load what the first one saved.
 */
using System;
using PrivoLia.Helpers;
using PrivoLia.Pages;
using WELNOVOMethod.Helpers;
using Xunit;

namespace PrivoLia.Tests
{
    public class SettingsTests : AppTest
    {
        [Fact]
        public void SettingsLastAcrossRestarts()
        {
            Start();
            Menu("Settings");
            // Picks entry 1 of the units picker. After the restart it reads Kilograms and
            // UsePounds is false.
            Do($"pick {Phone.Find("Pounds")} 1");
            Do($"pick {Phone.Find("0:2.5")} 0");
            // Both the first switch shown on and the control right after it are toggled; both
            // LimitEvalToCompletedCycles and UseCustomPlates end up true.
            var incompleteCycles = Phone.Find("switch on");
            Do($"toggle {incompleteCycles}");
            Do($"toggle {incompleteCycles + 1}");
            // Types 3 into the first field showing "0". After the restart this is the count stored
            // for the 25 kg plate.
            Type(Phone.Find("\"0\""), "3");

            Start();
            Assert.False(AppSettings.UsePounds);
            Assert.Equal(2.5, AppSettings.RoundToNearest);
            Assert.True(AppSettings.LimitEvalToCompletedCycles);
            Assert.True(AppSettings.UseCustomPlates);
            Assert.Equal(3, Globals.CustomPlates[25]);
            Menu("Settings");
            Assert.Contains("picker: Kilograms", Screen);
            Assert.Contains("picker: 2.5", Screen);
            Assert.Contains("25 kg  [5] \"3\"", Screen);
        }

        [Fact]
        public void MyWorkoutWeightsCanBeChangedAndShowTheirPlates()
        {
            StartWithCycle();
            Assert.Contains("[2] 160 lbs (hold)", Screen);

            Do("hold 2");
            Type(Phone.Find("(160)"), "150");
            Assert.Contains("[2] 150 lbs (hold)  [3] \"\"  [4] 5  75%", Screen);
            Do("2");
            // 160 lbs less the 45 lb bar leaves 57.5 lbs per side, loaded as 45 + 5 + 2.5.
            Assert.Equal("Plates to use (per side):|1 x 45 lbs\n1 x 5 lbs\n1 x 2.5 lbs", LastAlert.Replace(Environment.NewLine, "\n"));
            Do("THANKS MATH");

            Do("hold 5");
            // "1,5" is not taken as a weight, and the row shows ERR.
            Type(Phone.Find("(160)"), "1,5");
            Assert.Contains("[5] ERR (hold)", Screen);
        }

        [Fact]
        public void PlatesToUseLoadsTheHeaviestPlatesFirstWithinThePlatesOwned()
        {
            Start();
            // For 320 lbs both calls split the same 137.5 lbs per side: 3 × 45 + 2.5 in the first,
            // and 3 × 35 + 25 + 5 + 2.5 in the second.
            Assert.Equal("3 x 45 lbs\n1 x 2.5 lbs", WeightMath.PlatesToUse(320, 0).Replace(Environment.NewLine, "\n"));
            Assert.Equal("3 x 35 lbs\n1 x 25 lbs\n1 x 5 lbs\n1 x 2.5 lbs", WeightMath.PlatesToUse(320, 1).Replace(Environment.NewLine, "\n"));
            Assert.Equal("30 lbs is less than the bar (45 lbs).", WeightMath.PlatesToUse(30, 0));
            Assert.Equal("Just the bar.", WeightMath.PlatesToUse(45, 0));

            AppSettings.UseCustomPlates = true;
            Globals.CustomPlates[45] = 1;
            Globals.CustomPlates[10] = 2;
            // 200 lbs needs 77.5 lbs per side. One 45 and two 10s cover 65, which leaves 12.5 lbs
            // that these custom plates can't load.
            Assert.Equal("1 x 45 lbs\n2 x 10 lbs\n12.5 lbs per side can't be loaded with these plates.", WeightMath.PlatesToUse(200, 0).Replace(Environment.NewLine, "\n"));

            AppSettings.UsePounds = false;
            AppSettings.UseCustomPlates = false;
            // 125 kg comes out as 52.5 kg per side, which means a 20 kg bar.
            Assert.Equal("2 x 25 kg\n1 x 2.5 kg", WeightMath.PlatesToUse(125, 0).Replace(Environment.NewLine, "\n"));
        }
    }
}
