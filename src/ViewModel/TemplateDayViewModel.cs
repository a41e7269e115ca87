/*
 * Holds one day of a template being edited: its number and an editable list of lifts. Each lift is
 * built with the owning editor's week count, so it gets one week entry per template week as of the
 * moment it is created.
 */
using Xamarin.Forms;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace PrivoLia.ViewModel
{
    public class TemplateDayViewModel : BaseViewModel
    {
        private TemplateEditorViewModel _parent;

        private int _Day;

        public int Day
        {
            get { return _Day; }
            set
            {
                if (value != _Day)
                {
                    _Day = value;
                    NotifyPropertyChanged("Day");
                    // DayString is derived from Day, so its bindings must be told as well.
                    NotifyPropertyChanged("DayString");
                }
            }
        }
        public string DayString
        {
            get { return $"Day {this.Day}"; }
        }

        private ObservableCollection<TemplateLiftViewModel> _Lifts;

        public ObservableCollection<TemplateLiftViewModel> Lifts
        {
            get { return _Lifts; }
            set
            {
                if (value != _Lifts)
                {
                    _Lifts = value;
                    NotifyPropertyChanged("Lifts");
                }
            }
        }

        public TemplateDayViewModel(TemplateEditorViewModel parent, int day)
        {
            // _parent must be set first, since the default lifts below read its WeekCount.
            _parent = parent;
            AddLiftCommand = new Command(ExecuteAddLiftCommand);
            Day = day;
            // A new day starts with one lift per tier. IsMRS on the third lift is set after its
            // weeks exist, so the change reaches every week's set rows.
            this.Lifts = new ObservableCollection<TemplateLiftViewModel>()
            {
                new TemplateLiftViewModel(this, _parent.WeekCount) { LiftName = "Tier 1 Lift", Tier = 1, Day = day },
                new TemplateLiftViewModel(this, _parent.WeekCount) { LiftName = "Tier 2 Lift", Tier = 2, Day = day },
                new TemplateLiftViewModel(this, _parent.WeekCount) { LiftName = "Tier 3 Lift", Tier = 3, Day = day, IsMRS = true }
            };
        }

        public ICommand AddLiftCommand { get; set; }

        public void ExecuteAddLiftCommand()
        {
            // Added lifts default to tier 1 and are not MRS.
            this.Lifts.Add(new TemplateLiftViewModel(this, _parent.WeekCount) { LiftName = "New Lift", Tier = 1, Day = this.Day });
        }
    }
}
