/*
 * Declares a page typed on MyWorkoutViewModel through BasePage; its constructor adds no behavior.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PrivoLia.Helpers;
using PrivoLia.ViewModel;

namespace PrivoLia.Pages
{
    public class MyWorkoutXaml : BasePage<MyWorkoutViewModel>
    {
        public MyWorkoutXaml()
        {

        } 
    }
}
