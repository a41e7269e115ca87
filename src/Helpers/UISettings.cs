/*
 * Looks up the platform's named font sizes for Label and Entry once, when the class is first used,
 * and reuses them.
 */
using Xamarin.Forms;

namespace PrivoLia.Helpers
{
    public static class UISettings
    {
        public static readonly double LabelSmall = Device.GetNamedSize(NamedSize.Small, typeof(Label));
        public static readonly double LabelMedium = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        public static readonly double LabelLarge = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        public static readonly double EntryMedium = Device.GetNamedSize(NamedSize.Medium, typeof(Entry));
    }
}
