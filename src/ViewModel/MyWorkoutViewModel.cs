using WELNOVO.Core.Model.WorkoutHistory;
using PrivoLia.Helpers;
using PrivoLia.ObnoxiousCrossPlatformInterfaces;

namespace PrivoLia.ViewModel
{
    public class MyWorkoutViewModel : BaseViewModel
    {
        /// <summary>
        /// Raised on every set of CurrentWorkout, null included.
        /// </summary>
        public event GenericEvent CurrentWorkoutChanged;

        /// <summary>
        /// Raised when the workout is cleared while the active cycle is completed, which is when
        /// the page shows the completed state.
        /// </summary>
        public event GenericEvent CycleCompleted;

        private WorkoutHistoryModel _currentWorkout;

        public WorkoutHistoryModel CurrentWorkout
        {
            get { return _currentWorkout; }
            set
            {
                _currentWorkout = value;
                NotifyPropertyChanged("CurrentWorkout");
                NotifyPropertyChanged("DayLabel");
                CurrentWorkoutChanged?.Invoke();

                if (value == null && AppSettings.ActiveCycle?.IsCompleted == true)
                    CycleCompleted?.Invoke();
            }
        }

        /// <summary>
        /// The week and the cycle day's label, e.g. "Week 2 - Day 1".
        /// </summary>
        public string DayLabel
        {
            get
            {
                if (CurrentWorkout == null)
                    return "";

                var cycle = Globals.CycleManager.GetCycleById(CurrentWorkout.CycleId);
                var dayLabel = cycle != null && CurrentWorkout.CycleDay < cycle.Days.Count
                    ? cycle.Days[CurrentWorkout.CycleDay].DayLabel
                    : $"Day {CurrentWorkout.CycleDay + 1}";

                return $"Week {CurrentWorkout.CycleWeek + 1} - {dayLabel}";
            }
        }
    }
}
