/*
 * Presents six plate sizes to the Settings page, each as a label and an owned count, by index into
 * WeightMath.PlateSizes. Counts are read from and written to Globals.CustomPlates, keyed by the
 * plate's weight. Each write also assigns that dictionary to AppSettings.CustomPlates. After the
 * unit changes, OnUnitChanged must be called so that bindings read the labels and counts again.
 */
using PrivoLia.Helpers;
using WELNOVOMethod.Helpers;

namespace PrivoLia.ViewModel
{
    /// <summary>
    /// The Settings page's custom plates: each plate size in the unit setting and the pairs owned,
    /// kept in Globals.CustomPlates by plate weight and saved with the settings.
    /// </summary>
    public class OptionsViewModel : BaseViewModel
    {
        private bool _useCustomPlates;

        public bool UseCustomPlates
        {
            get { return _useCustomPlates; }
            set
            {
                // PropertyChanged is raised only when the value differs.
                if (value != _useCustomPlates)
                {
                    _useCustomPlates = value;
                    NotifyPropertyChanged("UseCustomPlates");
                }
            }
        }

        /// <summary>
        /// Each label and count pair uses the same index into PlateSizes.
        /// </summary>
        public string Label45 { get { return PlateLabel(0); } }
        public string Label35 { get { return PlateLabel(1); } }
        public string Label25 { get { return PlateLabel(2); } }
        public string Label10 { get { return PlateLabel(3); } }
        public string Label5 { get { return PlateLabel(4); } }
        public string Label2_5 { get { return PlateLabel(5); } }

        public int PlateCount45s { get { return PlateCount(0); } set { SetPlateCount(0, value); } }
        public int PlateCount35s { get { return PlateCount(1); } set { SetPlateCount(1, value); } }
        public int PlateCount25s { get { return PlateCount(2); } set { SetPlateCount(2, value); } }
        public int PlateCount10s { get { return PlateCount(3); } set { SetPlateCount(3, value); } }
        public int PlateCount5s { get { return PlateCount(4); } set { SetPlateCount(4, value); } }
        public int PlateCount2_5s { get { return PlateCount(5); } set { SetPlateCount(5, value); } }

        /// <summary>
        /// The plate sizes, and so their labels and counts, follow the unit setting.
        /// </summary>
        public void OnUnitChanged()
        {
            // In the INotifyPropertyChanged convention, an empty name means every property
            // changed.
            NotifyPropertyChanged("");
        }

        private string PlateLabel(int index)
        {
            // The unit text comes from the current setting each time it is read.
            return $"{WeightMath.PlateSizes[index]} {(AppSettings.UsePounds ? "lbs" : "kg")}";
        }

        private int PlateCount(int index)
        {
            int count;
            // A size with no entry reads as 0 pairs.
            return Globals.CustomPlates.TryGetValue(WeightMath.PlateSizes[index], out count) ? count : 0;
        }

        private void SetPlateCount(int index, int count)
        {
            // No PropertyChanged is raised here. The settings value is assigned after every
            // change.
            Globals.CustomPlates[WeightMath.PlateSizes[index]] = count;
            AppSettings.CustomPlates = Globals.CustomPlates;
        }
    }
}
