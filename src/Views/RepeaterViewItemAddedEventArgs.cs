/*
 * Event data that pairs a created view with the model object it was built for; both are set in the
 * constructor and exposed read-only.
 */
using System;

using Xamarin.Forms;

namespace PrivoLia.Views
{
    public class RepeaterViewItemAddedEventArgs : EventArgs
    {
        private readonly View view;
        private readonly object model;

        public RepeaterViewItemAddedEventArgs(View view, object model)
        {
            this.view = view;
            this.model = model;
        }

        public View View { get { return view; } }
        public object Model { get { return model; } }
    }
}
