/*
 * Declares the options page as a BasePage over OptionsViewModel.
 */
using PrivoLia.ViewModel;

namespace PrivoLia.Pages
{
    public class OptionsXaml : BasePage<OptionsViewModel>
    {
    }
}
