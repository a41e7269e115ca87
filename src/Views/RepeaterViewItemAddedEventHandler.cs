/*
 * Declares the handler signature that receives a sender and RepeaterViewItemAddedEventArgs.
 */
using WELNOVO.Core.Model.Template.Tier3;
using PrivoLia.Helpers;
using Xamarin.Forms;

namespace PrivoLia.Views
{
	public delegate void RepeaterViewItemAddedEventHandler(object sender, RepeaterViewItemAddedEventArgs args);
}
