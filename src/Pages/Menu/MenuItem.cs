/*
 * One flyout menu entry: text, icon and color for its cell, plus the page type and the factory
 * used to open it.
 */
using System;
using Xamarin.Forms;
using PrivoLia.Helpers;

namespace PrivoLia.Pages.Menu
{
	public class MenuItem
	{
		public string Title { get; set; }
		public string IconSource { get; set; }
		public Type TargetPage { get; set; }
		public Func<Page> GetPage { get; set; }

		public Color TextColor { get; set; } = AppSettings.TanColor;
		public bool ClearSelection { get; set; } = true;
	}
}
