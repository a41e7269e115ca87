/*
 * Edits a workout template: a name, a week count, and up to seven days. Each day holds lifts, each
 * lift holds one entry per week, and each week holds rows of set info. LoadTemplate turns a stored
 * template model into this tree of view models. ConstructTemplate walks the tree back into a new
 * model, sending MRS lifts to tier-3 lists with rep ranges and other lifts to normal lists with
 * training-max percentages. Lifts size their week lists from WeekCount when they are created, so
 * the count should be settled before days and lifts are built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

using WELNOVO.Core.Model.Template.Tier3;

namespace PrivoLia.ViewModel
{
    public class TemplateEditorViewModel : BaseViewModel
    {
        private string _TemplateName;

        public string TemplateName
        {
            get { return _TemplateName; }
            set
            {
                if (value != _TemplateName)
                {
                    _TemplateName = value;
                    NotifyPropertyChanged("TemplateName");
                    // CanCreateTemplate depends on the name, so it is re-raised here.
                    NotifyPropertyChanged("CanCreateTemplate");
                }
            }
        }

        private bool _HasSetWeeks;
        /// <summary>
        /// Five weeks unless changed; day and lift view models read this when they are created.
        /// </summary>
        private int _WeekCount = 5;

        public int WeekCount
        {
            get { return _WeekCount; }
            set
            {
                if (value != _WeekCount)
                {
                    _WeekCount = value;
                    NotifyPropertyChanged("WeekCount");
                    NotifyPropertyChanged("CanCreateTemplate");
                }
            }
        }

        public bool CanCreateTemplate
        {
            // Allows 1 to 12 weeks and any non-empty name; for example, 13 weeks or a null name
            // disables creation.
            get { return _WeekCount > 0 && _WeekCount <= 12 && !string.IsNullOrEmpty(TemplateName); }
        }

        public bool HasSetWeeks
        {
            get { return _HasSetWeeks; }
            set
            {
                if (value != _HasSetWeeks)
                {
                    _HasSetWeeks = value;
                    NotifyPropertyChanged("HasSetWeeks");
                }
            }
        }

        private ObservableCollection<TemplateDayViewModel> _Days = new ObservableCollection<TemplateDayViewModel>();

        public ObservableCollection<TemplateDayViewModel> Days
        {
            get { return _Days; }
            set
            {
                if (value != _Days)
                {
                    _Days = value;
                    NotifyPropertyChanged("Days");
                }
            }
        }

        public bool CanAddDay
        {
            get
            {
                // Caps a template at seven days.
                return Days.Count < 7;
            }
        }

        public TemplateEditorViewModel()
        {
            AddDayCommand = new Command(ExecuteAddDayCommand);
        }

        public ICommand AddDayCommand { get; set; }

        public void ExecuteAddDayCommand()
        {
            // The command is built without a CanExecute check, so this guard is what stops it at
            // the seven-day cap.
            if (!this.CanAddDay)
            {
                return;
            }

            // The new day is numbered one past the current count, so with days 1 to 3 present it
            // becomes day 4; the renumbering in DeleteDay keeps these numbers unique.
            this.Days.Add(new TemplateDayViewModel(this, Days.Count + 1));
            // CanAddDay is computed, so bindings learn of the new count only through this call.
            NotifyPropertyChanged("CanAddDay");
        }

        /// <summary>
        /// After removal, days are renumbered 1..N so a gap such as 1, 3 becomes 1, 2, and a day
        /// can be added again.
        /// </summary>
        public void DeleteDay(TemplateDayViewModel day)
        {
            // A day that is not in the list is ignored, but the renumbering and the notification
            // still run.
            if (Days.Contains(day))
            {
                this.Days.Remove(day);
            }

            for (int i = 0; i < this.Days.Count; i++)
            {
                this.Days[i].Day = i + 1;
            }
            NotifyPropertyChanged("CanAddDay");
        }

        public void LoadTemplate(WELNOVO.Core.Model.Template.TemplateModel template)
        {
            this.TemplateName = template.Name;
            // WeekCount is set before any lift is built, because each lift below sizes its week
            // list from it.
            this.WeekCount = template.Weeks;

            List<TemplateDayViewModel> days = new List<TemplateDayViewModel>();

            for (int i = 0; i < template.Days.Count; i++)
            {
                var currentDay = template.Days[i];
                // Days are numbered by position, so the stored days keep their list order as days
                // 1 to N.
                TemplateDayViewModel day = new TemplateDayViewModel(this, i + 1);
                List<TemplateLiftViewModel> lifts = new List<TemplateLiftViewModel>();
                foreach (var currentLift in currentDay.Lifts)
                {
                    // A lift with no stored Order takes its position in this day, so a third lift
                    // without an Order gets 2.
                    TemplateLiftViewModel lift = new TemplateLiftViewModel(day, this.WeekCount)
                    { LiftName = currentLift.LiftName, Tier = currentLift.TierNumber, OrderNumber = currentLift.Order ?? lifts.Count };
                    lifts.Add(lift);
                }

                // Replaces the three default lifts that the day constructor created with the
                // loaded ones.
                day.Lifts = new ObservableCollection<TemplateLiftViewModel>(lifts);
                days.Add(day);
            }

            // Assigning a new collection raises Days once rather than once per added day.
            this.Days = new ObservableCollection<TemplateDayViewModel>(days);
        }

        public WELNOVO.Core.Model.Template.TemplateModel ConstructTemplate()
        {
            // Builds a fresh model on each call; the view models are only read.
            WELNOVO.Core.Model.Template.TemplateModel template = new WELNOVO.Core.Model.Template.TemplateModel();
            template.Name = this.TemplateName;
            template.Weeks = this.WeekCount;

            foreach (var day in this.Days)
            {
                var dayModel = new WELNOVO.Core.Model.Template.DayModel();

                for (int i = 0; i < day.Lifts.Count; i++)
                {
                    var lift = day.Lifts[i];

                    if (lift.IsMRS) //Lift is an Tier3LiftModel
                    {
                        // Each MRS lift goes to the day's tier-3 list. Its Order is the lift's
                        // index within the day, not its OrderNumber.
                        var liftModel = new Tier3LiftModel()
                        { LiftName = lift.LiftName, Order = i, TierNumber = lift.Tier };

                        // One set list is added per week, in week order, so week 1 maps to the
                        // first entry.
                        foreach (var week in lift.Weeks)
                        {
                            var setListModel = new Tier3SetListModel();

                            foreach (var setInfo in week.SetInfo)
                            {
                                // Each row expands into SetCount identical sets; for example, a
                                // row of 3 sets with reps 8 to 12 adds three sets with MinReps 8
                                // and MaxReps 12.
                                for (int j = 0; j < setInfo.SetCount; j++)
                                {
                                    // An empty RepCount or MaxRepCount is stored as 0.
                                    setListModel.Sets.Add(new Tier3SetModel() { MinReps = setInfo.RepCount.GetValueOrDefault(), MaxReps = setInfo.MaxRepCount.GetValueOrDefault() });
                                }
                            }

                            liftModel.Weeks.Add(setListModel);
                        }

                        dayModel.Tier3Lifts.Add(liftModel);
                    }
                    else //Lift is a normal LiftModel
                    {
                        // Normal lifts get the same index-based Order, but in the day's standard
                        // lift list.
                        var liftModel = new WELNOVO.Core.Model.Template.LiftModel()
                        { LiftName = lift.LiftName, Order = i, TierNumber = lift.Tier };

                        foreach (var week in lift.Weeks)
                        {
                            var setListModel = new WELNOVO.Core.Model.Template.SetListModel();

                            foreach (var setInfo in week.SetInfo)
                            {
                                for (int j = 0; j < setInfo.SetCount; j++)
                                {
                                    // An empty TMPercent or RepCount is stored as 0; SetCount left
                                    // empty makes the loop run zero times.
                                    var set = new WELNOVO.Core.Model.Template.SetModel() { Percentage = setInfo.TMPercent.GetValueOrDefault(), Reps = setInfo.RepCount.GetValueOrDefault() };
                                    // AllSets flags every set this row produces.
                                    if (setInfo.AMRAPType == AmrapType.AllSets)
                                    {
                                        set.IsAMRAP = true;
                                    }

                                    setListModel.Sets.Add(set);
                                }

                                // Marks only the last set produced by this row, so two rows with 3
                                // sets each can flag sets 3 and 6; a row with no sets marks none.
                                if (setInfo.AMRAPType == AmrapType.LastSet && setInfo.SetCount > 0)
                                {
                                    setListModel.Sets.Last().IsAMRAP = true;
                                }
                            }

                            liftModel.Weeks.Add(setListModel);
                        }

                        dayModel.Lifts.Add(liftModel);
                    }
                }

                // Days are written in list order, which matches their numbers after any DeleteDay.
                template.Days.Add(dayModel);
            }

            return template;
        }
    }
}
