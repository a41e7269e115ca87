/*
 * Holds a header label, a tier number and a list of lift summaries for display.
 */
using System.Collections.Generic;

namespace PrivoLia.ViewModel
{
    public class AMRAPSummaryViewModel
    {
        public string HeaderLabel { get; set; }
        public int TierNumber { get; set; }
        public List<LiftSummaryViewModel> AmrapSummary { get; set; }
    }
}
