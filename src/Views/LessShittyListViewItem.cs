using System;
using Xamarin.Forms;

namespace PrivoLia.Views
{
    /// <summary>
    /// Data for one row of a list. Context holds any object the caller wants to get back from the
    /// row.
    /// </summary>
    public class LessShittyListViewItem
    {
        ///<Summary>
        /// The text part of this element
        /// </Summary>
        public string Text { get; set; }

        ///<Summary>
        /// The details part of this element
        /// </Summary>
        public string Detail { get; set; }

        /// <Summary>
        /// Whether this item is checked
        /// </Summary>
        public bool IsChecked { get; set; }

        ///<Summary>
        /// For items that need to break "settings-like binding to clicking", in this case its if its a select all option or what not
        /// </Summary>
        public bool IsAll { get; set; }

        /// <Summary>
        /// Dictates if this element should have the "flash" when its clicked, don't use it with on events
        /// </Summary>

        public bool DisableFadeAnimation { get; set; }

        /// <Summary>
        /// the context of the item
        /// </Summary>
        public object Context { get; set; }

        /// <Summary>
        /// Raised when item is tapped
        /// </Summary>
        public event EventHandler Tapped;

        internal void OnTapped()
        {
            // Handlers get a null sender and null args, so a handler that needs the item must
            // capture it itself. Nothing happens when no handler is attached.
            Tapped?.Invoke(null, null);
        }

        /// <Summary>
        /// Empty constructor
        /// </Summary>
        public LessShittyListViewItem() { }
    }
}
