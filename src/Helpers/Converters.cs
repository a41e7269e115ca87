/*
 * Value converters for Xamarin.Forms bindings. They turn a tier number into its colour, the sign
 * of a rep difference into a colour, nullable numbers into entry text and back, and text into a
 * bool that is true when the text is not empty. Only the two nullable converters convert back; the
 * others throw NotSupportedException, so they suit one-way bindings only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PrivoLia.Helpers
{
    /// <summary>
    /// Tier 1, 2 and 3 to their colours.
    /// </summary>
    public class TierToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // "as int?" gives null for anything that is not a boxed int, such as a long or the
            // string "1", and that falls through to Color.Default.
            switch (value as int?)
            {
                case 1: return AppSettings.Tier1Color;
                case 2: return AppSettings.Tier2Color;
                case 3: return AppSettings.Tier3Color;
                default: return Color.Default;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// A rep difference above the goal shows green, below it red.
    /// </summary>
    public class DifferenceColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert.ToInt32 turns null into 0, which gives Color.Default, and rounds fractions,
            // so 0.4 also gives 0; a value that is not a number throws.
            var difference = System.Convert.ToInt32(value);
            if (difference > 0)
                return AppSettings.PrettyGreenColor;
            if (difference < 0)
                return Color.FromRgb(255, 105, 105);
            return Color.Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// int? to text and back; empty or unreadable text is null.
    /// </summary>
    public class NullableIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null becomes empty text, so an unset value shows an empty entry.
            return value?.ToString() ?? "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int result;
            // The text is parsed with the invariant culture: "12" and " 12 " give 12, while "12.5"
            // or empty text give null, which clears the bound int?.
            return int.TryParse(value as string, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : (int?)null;
        }
    }

    /// <summary>
    /// double? to text and back; empty or unreadable text is null.
    /// </summary>
    public class NullableDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // "as double?" gives empty text for a boxed int as well as for null; the invariant
            // culture shows 2.5 as "2.5".
            return (value as double?)?.ToString(CultureInfo.InvariantCulture) ?? "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result;
            // NumberStyles.Float allows no thousands separators, so "2,5" gives null rather than
            // 25.
            return double.TryParse(value as string, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : (double?)null;
        }
    }

    /// <summary>
    /// Visible when the text is not empty.
    /// </summary>
    public class TextToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a string, including null, gives false.
            return !string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
