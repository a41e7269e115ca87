/*
 * A Xamarin.Forms page whose only logic is loading its layout, which is declared in XAML.
 */
using Xamarin.Forms;

namespace PrivoLia.Pages.CycleEval
{
    public partial class CycleEval_AMRAPs : ContentPage
    {
        public CycleEval_AMRAPs()
        {
            // This method is generated from the XAML, and named elements stay null until it runs.
            InitializeComponent();
        }
    }
}
