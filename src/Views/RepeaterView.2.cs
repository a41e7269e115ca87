using WELNOVO.Core.Generic;
using WELNOVO.Core.Model.Template.Lift;
using WELNOVO.Core.Model.Template.Tier3;
using PrivoLia.Helpers;
using PrivoLia.ViewModels;
using Xamarin.Forms;
using PrivoLia.Controls;

namespace PrivoLia.Views
{
	/// <summary>
	/// Signature for the event raised when a RepeaterView adds an item.
	/// </summary>
	public delegate void RepeaterViewItemAddedEventHandler(object sender, RepeaterViewItemAddedEventArgs args);
}
