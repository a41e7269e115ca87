using System;

namespace WELNOVO.Core.Model.Cycle.Tier3
{
    /// <summary>
    /// A max rep set lift of a cycle; its weights are entered in each workout, so it has no
    /// training max.
    /// </summary>
    public class Tier3CycleLiftModel
    {
        public Guid TemplateLiftId { get; set; }
        public string Name { get; set; }
        public int TierNumber { get; set; }
        public bool IsBodyWeight { get; set; }
    }
}
