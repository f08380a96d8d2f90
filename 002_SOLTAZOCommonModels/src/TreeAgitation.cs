/*
 * Holds four settings for tree agitation, each exposed through the Commandable attribute: the
 * cycle to start in, the number of cycles between repeats, the most stems allowed per tree record,
 * and the largest DBH change per partition. The constructor gives the defaults named in those
 * attributes.
 */
namespace SOLTAZO.CommonModels
{
    public class TreeAgitation
    {
        public TreeAgitation()
        {
            this.CycleStart = 0;
            this.CycleInterval = 5;
            this.MaxTrees = 25;
            this.DeltaDBH = 0.001;
        }

        [Commandable("Cycle to begin agitating trees. Default = 0. Must be >= 0.")]
        public int CycleStart { get; set; }

        [Commandable("Number of cycles until tree agitation is repeated. Default = 5.")]
        public int CycleInterval { get; set; }

        [Commandable("Maximum number of trees permitted in a tree record. Default = 25 trees/ha per record.")]
        public double MaxTrees { get; set; }

        [Commandable(" Maximum DBH change (+/-) in each tree record partition. Default = 0.001 cm.")]
        public double DeltaDBH { get; set; }

    }
}
