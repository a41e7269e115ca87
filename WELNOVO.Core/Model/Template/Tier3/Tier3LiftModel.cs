using System;
using System.Collections.Generic;

namespace WELNOVO.Core.Model.Template.Tier3
{
    /// <summary>
    /// A max rep set lift: each set asks for as many reps as possible within a rep range.
    /// </summary>
    public class Tier3LiftModel
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string LiftName { get; set; }
        public int TierNumber { get; set; }
        public int? Order { get; set; }
        public List<Tier3SetListModel> Weeks { get; set; } = new List<Tier3SetListModel>();
    }

    public class Tier3SetListModel
    {
        public List<Tier3SetModel> Sets { get; set; } = new List<Tier3SetModel>();
    }

    public class Tier3SetModel
    {
        public int MinReps { get; set; }
        public int MaxReps { get; set; }
    }
}
