/*
 * Pairs a StackLayout with a tier number and an optional, nullable order.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace PrivoLia.Pages
{
    public class LiftLayout
    {
        public int Tier { get; set; }
        public int? Order { get; set; }
        public StackLayout Stack { get; set; }
    }
}
