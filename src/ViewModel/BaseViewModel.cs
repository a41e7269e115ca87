    /*
     * Raises property-change notifications for bound views. On Dispose it detaches every
     * subscriber, so the view model stops holding references to them; subclasses that override
     * Dispose should call the base.
     */
    using System;

namespace PrivoLia.ViewModel
{
    public class BaseViewModel : System.ComponentModel.INotifyPropertyChanged, IDisposable
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling member's name, so a property setter can call this
        /// without arguments.
        /// </summary>
        internal void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        public virtual void Dispose()
        {
            ClearEvents();
        }
        public void ClearEvents()
        {
            if (PropertyChanged == null)
                return;
            foreach (var d in PropertyChanged.GetInvocationList())
                PropertyChanged -= (System.ComponentModel.PropertyChangedEventHandler)d;
        }
    }
}
