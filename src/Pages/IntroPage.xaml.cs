/*
 * Shows the intro page and makes its editorLink label respond to a single tap. The tap collects
 * each template returned by Globals.CycleManager.GetAllTemplates into a list, gives it to a new
 * CycleSourcesPage with a prompt, and pushes that page for the user to choose from.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using PrivoLia.Helpers;

namespace PrivoLia.Pages
{
    public partial class IntroPage : ContentPage
    {
        public IntroPage()
        {
			// InitializeComponent has to run before editorLink is used, because the XAML-declared
			// field is only assigned inside it.
			InitializeComponent ();

            TapGestureRecognizer tapRecognizer = new TapGestureRecognizer()
            {
                NumberOfTapsRequired = 1
            };
            tapRecognizer.Tapped += EditorLink_Tapped;
            editorLink.GestureRecognizers.Add(tapRecognizer);
            editorLink.TextColor = AppSettings.PrettyBlueColor;
        }
        private async void EditorLink_Tapped(object sender, EventArgs e)
        {
            var list = new List<PrivoLia.Views.LessShittyListViewItem>();
            // Each template becomes an item that keeps the model itself in Context and shows its
            // Name.
            foreach (WELNOVO.Core.Model.Template.TemplateModel t in Globals.CycleManager.GetAllTemplates())
            {
                var v = new PrivoLia.Views.LessShittyListViewItem
                {
                    Context = t,
                    Text = t.Name
                };
                list.Add(v);
            }
            var page = new CycleEditor.CycleSourcesPage();
            page.SetList(list);
            page.SetMessage("Choose the GZCL Template to start a Cycle of:");
            page.Title = "Choose a Template";
            await Navigation.PushAsync(page);
        }
    }
}
