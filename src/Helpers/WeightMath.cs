using System;
using System.Collections.Generic;
using System.Linq;
using PrivoLia.Helpers;

namespace WELNOVOMethod.Helpers
{
    public static class WeightMath
    {
        /// <summary>
        /// The six plate sizes of the unit setting, heaviest first.
        /// </summary>
        public static double[] PlateSizes
        {
            get { return AppSettings.UsePounds ? new[] { 45, 35, 25, 10, 5, 2.5 } : new[] { 25, 20, 15, 10, 5, 2.5 }; }
        }

        /// <summary>
        /// The plates to load on each side of the bar, heaviest first, starting from the plate
        /// size at firstPlate. Uses the pairs owned when custom plates are on, else enough of each
        /// standard plate.
        /// </summary>
        public static string PlatesToUse(double weight, int firstPlate)
        {
            var unit = AppSettings.UsePounds ? "lbs" : "kg";
            var bar = AppSettings.UsePounds ? 45 : 20;

            if (weight < bar)
                return $"{weight} {unit} is less than the bar ({bar} {unit}).";

            Globals.StandardPlates = PlateSizes.ToDictionary(p => p, p => int.MaxValue);
            var plates = AppSettings.UseCustomPlates ? Globals.CustomPlates : Globals.StandardPlates;

            var remaining = (weight - bar) / 2;
            var lines = new List<string>();

            foreach (var plate in PlateSizes.Skip(firstPlate))
            {
                int owned;
                plates.TryGetValue(plate, out owned);
                var count = Math.Min((int)Math.Floor(remaining / plate + 1e-9), owned);
                if (count == 0)
                    continue;

                lines.Add($"{count} x {plate} {unit}");
                remaining -= count * plate;
            }

            if (!lines.Any())
                lines.Add("Just the bar.");

            if (remaining > 1e-9)
                lines.Add($"{Math.Round(remaining, 2)} {unit} per side can't be loaded with these plates.");

            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// The weight for that many reps from an estimated one-rep max: the inverse of the Epley
        /// estimate, weight x (1 + reps / 30), with 1 rep giving the one-rep max back.
        /// </summary>
        public static double EstimatedMaxByReps(double oneRepMax, int reps)
        {
            return reps <= 1 ? oneRepMax : Math.Round(oneRepMax / (1 + reps / 30d), 1);
        }
    }
}
