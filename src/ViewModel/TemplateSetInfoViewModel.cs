/*
 * Holds one row of set settings for a lift week: how many sets, the reps or a rep range, a
 * training-max percentage and an AMRAP choice. The numeric fields are nullable so a row can be
 * left blank while editing. ConstructTemplate expands a row into SetCount sets and reads any blank
 * value as 0.
 */
namespace PrivoLia.ViewModel
{
    public class TemplateSetInfoViewModel : BaseViewModel
    {
        private TemplateLiftWeekViewModel _parent;

        /// <summary>
        /// Mirrors the parent lift's MRS flag; the week view model copies it in.
        /// </summary>
        private bool _IsMRS;

        public bool IsMRS
        {
            get { return _IsMRS; }
            set
            {
                if (value != _IsMRS)
                {
                    _IsMRS = value;
                    NotifyPropertyChanged("IsMRS");
                    // IsTM is the inverse of IsMRS, so both bindings must update together.
                    NotifyPropertyChanged("IsTM");
                }
            }
        }

        public bool IsTM
        {
            get { return !this.IsMRS; }
        }

        private int? _SetCount;

        public int? SetCount
        {
            get { return _SetCount; }
            set
            {
                if (value != _SetCount)
                {
                    _SetCount = value;
                    NotifyPropertyChanged("SetCount");
                }
            }
        }

        private int? _RepCount;

        public int? RepCount
        {
            get { return _RepCount; }
            set
            {
                if (value != _RepCount)
                {
                    _RepCount = value;
                    NotifyPropertyChanged("RepCount");
                }
            }
        }

        /// <summary>
        /// Upper rep bound, read only for MRS rows.
        /// </summary>
        private int? _MaxRepCount;

        public int? MaxRepCount
        {
            get { return _MaxRepCount; }
            set
            {
                if (value != _MaxRepCount)
                {
                    _MaxRepCount = value;
                    NotifyPropertyChanged("MaxRepCount");
                }
            }
        }

        /// <summary>
        /// Training-max percentage, read only for non-MRS rows.
        /// </summary>
        private double? _TMPercent;

        public double? TMPercent
        {
            get { return _TMPercent; }
            set
            {
                if (value != _TMPercent)
                {
                    _TMPercent = value;
                    NotifyPropertyChanged("TMPercent");
                }
            }
        }

        /// <summary>
        /// Holds one of the AmrapType values; the default 0 is None.
        /// </summary>
        private int _AMRAPType;

        public int AMRAPType
        {
            get { return _AMRAPType; }
            set
            {
                if (value != _AMRAPType)
                {
                    _AMRAPType = value;
                    NotifyPropertyChanged("AMRAPType");
                }
            }
        }

        public TemplateSetInfoViewModel(TemplateLiftWeekViewModel parent)
        {
            _parent = parent;
        }
    }

    /// <summary>
    /// Integer constants compared against AMRAPType. ConstructTemplate treats any value other than
    /// LastSet or AllSets like None.
    /// </summary>
    public class AmrapType
    {
        public const int None = 0;
        public const int LastSet = 1;
        public const int AllSets = 2;
    }
}
