/*
 * Holds one lift of a template day: its name, tier, MRS flag and one week entry per template week.
 * Switching the MRS flag pushes the new mode down to every week and its set rows, so their labels
 * and fields follow.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace PrivoLia.ViewModel
{
    public class TemplateLiftViewModel : BaseViewModel
    {
        private TemplateDayViewModel _parent;

        public int Day { get; set; }

        private string _LiftName;

        public string LiftName
        {
            get { return _LiftName; }
            set
            {
                if (value != _LiftName)
                {
                    _LiftName = value;
                    NotifyPropertyChanged("LiftName");
                }
            }
        }

        private int _Tier;

        public int Tier
        {
            get { return _Tier; }
            set
            {
                if (value != _Tier)
                {
                    _Tier = value;
                    NotifyPropertyChanged("Tier");
                }
            }
        }

        private bool _IsMRS;

        public bool IsMRS
        {
            get { return _IsMRS; }
            set
            {
                if (value != _IsMRS)
                {
                    _IsMRS = value;
                    // Weeks are updated before IsMRS is raised, so anything reacting to the
                    // notification sees weeks already in the new mode.
                    foreach (var week in this.Weeks)
                    {
                        week.OnMRSChange();
                    }
                    NotifyPropertyChanged("IsMRS");
                }
            }
        }

        /// <summary>
        /// LoadTemplate fills this from the stored order; ConstructTemplate writes list positions
        /// instead and does not read it.
        /// </summary>
        public int OrderNumber { get; set; }

        private ObservableCollection<TemplateLiftWeekViewModel> _Weeks = new ObservableCollection<TemplateLiftWeekViewModel>();

        public ObservableCollection<TemplateLiftWeekViewModel> Weeks
        {
            get { return _Weeks; }
            set
            {
                if (value != _Weeks)
                {
                    _Weeks = value;
                    NotifyPropertyChanged("Weeks");
                }
            }
        }

        public TemplateLiftViewModel(TemplateDayViewModel parent, int weekCount)
        {
            _parent = parent;

            // Creates weeks numbered 1 to weekCount; with a weekCount of 0 the lift has no weeks.
            // The list is built here and does not follow later WeekCount changes on the editor.
            for (int i = 0; i < weekCount; i++)
            {
                Weeks.Add(new TemplateLiftWeekViewModel(this) { WeekNumber = i + 1 });
            }
        }
    }
}
