/*
 * Xamarin.Forms page code-behind that builds its XAML layout and reads the binding context of a
 * BoxView sender when handling an event.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrivoLia.Pages.TemplateEditor
{
	public partial class TemplateDayPage : ContentPage
	{
		public TemplateDayPage ()
		{
			// Creates the controls declared in the page's XAML; named elements stay null until
			// this has run.
			InitializeComponent ();
		}
		public async void OnLiftTapped(object sender, EventArgs e) {
			// The sender is cast with "as", so a sender that is not a BoxView yields null before
			// BindingContext is read.
			var context = (sender as BoxView).BindingContext;
		}
	}
}
