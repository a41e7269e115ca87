/*
 * A list item that also carries a page type and a binding context for it.
 */
using System;
using System.Runtime.CompilerServices;

namespace PrivoLia.Views
{
    public class TargetPageListItem : LessShittyListViewItem
    {
        public Type TargetPage { get; set; }

        public object PageBindingContext { get; set; }
    }
}
