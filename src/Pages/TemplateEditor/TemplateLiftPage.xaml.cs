/*
 * Xamarin.Forms page code-behind whose constructor just loads the layout declared in XAML.
 */
using PrivoLia.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrivoLia.Pages.TemplateEditor {
    public partial class TemplateLiftPage : ContentPage {
        public TemplateLiftPage() {
            // Child controls named in the XAML stay null until this call.
            InitializeComponent();
        }
    }
}
