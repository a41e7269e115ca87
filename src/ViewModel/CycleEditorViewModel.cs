/*
 * Holds the cycle being edited and raises a change notification for EditingCycle only when the
 * assigned value differs from the current one.
 */
using Xamarin.Forms;

using WELNOVO.Core.Model.Cycle;
using PrivoLia.Helpers;
using PrivoLia.Views;

namespace PrivoLia.ViewModel
{
    public class CycleEditorViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts as a new CycleModel, so the property is not null until null is assigned.
        /// </summary>
        private CycleModel _editingCycle = new CycleModel();
        public CycleModel EditingCycle
        {
            get { return _editingCycle; }
            set
            {
                if (_editingCycle != value)
                {
                    _editingCycle = value;
                    this.NotifyPropertyChanged("EditingCycle");
                }
            }
        }
    }
}
