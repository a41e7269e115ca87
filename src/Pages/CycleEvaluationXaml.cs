/*
 * Empty page class that only fixes BasePage's type argument to CycleEvaluationViewModel;
 * CycleEvaluationPage derives from it.
 */
using PrivoLia.ViewModel;
using Xamarin.Forms;

namespace PrivoLia.Pages
{
    public class CycleEvaluationXaml : BasePage<CycleEvaluationViewModel>
    {
        public CycleEvaluationXaml()
        {
        }
    }
}
