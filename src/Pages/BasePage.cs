/*
 * Gives content pages a lazily created view model of type T as their binding context, and holds
 * one master-detail page shared by every page class.
 */
using Xamarin.Forms;

using PrivoLia.Helpers;
using PrivoLia.ViewModel;

namespace PrivoLia.Pages
{
    public class BasePage<T> : BasePage where T: BaseViewModel, new() 
    {
        protected T _viewModel;

        public T ViewModel
        {
            // Creates the view model on first read and reuses it afterwards.
            get { return _viewModel ?? (_viewModel = new T()); }
        }

        public BasePage()
        {
            BindingContext = this.ViewModel;
        }
    }

    public class BasePage : ContentPage
    {
        public static MasterDetailPage MasterPage { get; private set; }

        internal static void SetMasterPage(MasterDetailPage master)
        {
            MasterPage = master;
        }
    }
}
