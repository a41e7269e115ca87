/*
 * Holds one week of a lift: its number, a linear flag and its rows of set info. Its column labels
 * read the parent lift's MRS flag. When that flag flips, the lift calls OnMRSChange, which copies
 * the flag into every row and re-raises both labels.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;
using System.Windows.Input;

namespace PrivoLia.ViewModel
{
    public class TemplateLiftWeekViewModel : BaseViewModel
    {
        private TemplateLiftViewModel _parent;

        private int _WeekNumber;

        public int WeekNumber
        {
            get { return _WeekNumber; }
            set
            {
                if (value != _WeekNumber)
                {
                    _WeekNumber = value;
                    NotifyPropertyChanged("WeekNumber");
                    // WeekString is derived from WeekNumber.
                    NotifyPropertyChanged("WeekString");
                }
            }
        }

        public string WeekString
        {
            get { return $"Week {this.WeekNumber}"; }
        }

        public string ThirdColumnLabel
        {
            get
            {
                // Non-MRS lifts use the third column for a training-max percentage; MRS lifts use
                // it for the top of the rep range.
                if (!_parent.IsMRS)
                {
                    return "TM %";
                }
                else
                {
                    return "Max Reps";
                }
            }
        }

        public string AmrapLabel
        {
            get
            {
                if (!_parent.IsMRS)
                {
                    return "AMRAP?";
                }
                else
                {
                    // MRS rows have no AMRAP choice, so the label is empty.
                    return "";
                }
            }
        }

        private bool _IsLinear;

        public bool IsLinear
        {
            get { return _IsLinear; }
            set
            {
                if (value != _IsLinear)
                {
                    _IsLinear = value;
                    NotifyPropertyChanged("IsLinear");
                }
            }
        }

        private ObservableCollection<TemplateSetInfoViewModel> _SetInfo;

        public ObservableCollection<TemplateSetInfoViewModel> SetInfo
        {
            get { return _SetInfo; }
            set
            {
                if (value != _SetInfo)
                {
                    _SetInfo = value;
                    NotifyPropertyChanged("SetInfo");
                }
            }
        }

        public TemplateLiftWeekViewModel(TemplateLiftViewModel parent)
        {
            AddSetCommand = new Command(ExecuteAddSetCommand);
            // _parent must be set before any label is read.
            _parent = parent;
            // Starts with one row that is left non-MRS. During the lift's constructor the lift is
            // still non-MRS, and a later flag change reaches this row through OnMRSChange.
            this.SetInfo = new ObservableCollection<TemplateSetInfoViewModel>() { new TemplateSetInfoViewModel(this) };
        }

        public ICommand AddSetCommand { get; set; }

        public void ExecuteAddSetCommand()
        {
            // New rows copy the lift's current mode so they match the existing rows.
            this.SetInfo.Add(new TemplateSetInfoViewModel(this) { IsMRS = _parent.IsMRS });
        }

        public void OnMRSChange()
        {
            foreach (var info in this.SetInfo)
            {
                info.IsMRS = _parent.IsMRS;
            }
            NotifyPropertyChanged("ThirdColumnLabel");
            NotifyPropertyChanged("AmrapLabel");
        }
    }
}
