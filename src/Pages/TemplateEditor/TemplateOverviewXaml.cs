/*
 * Empty template editor page; all its behavior comes from BasePage with a TemplateEditorViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PrivoLia.Helpers;
using PrivoLia.Views;
using WELNOVO.Core.Model.Template;

namespace PrivoLia.Pages.TemplateEditor
{
	public class TemplateOverviewXaml : BasePage<ViewModel.TemplateEditorViewModel>
	{
        public TemplateOverviewXaml ()
		{
		}


	}
}
