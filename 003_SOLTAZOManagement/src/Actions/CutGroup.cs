using System;
using System.Linq;
using System.Collections.Generic;
using SOLTAZO.CommonModels;
using SOLTAZO.Management.Command;
namespace SOLTAZO.Management.Actions
{
    sealed class CutGroup
    {
        public enum CutCommandKeys
        {
            Trails, Priority, Retention
        }



        private readonly Activity parentPrescription;

        public CutGroup(SOLTAZO.Management.Command.CmdLine cmd, Activity parent)
        {
            this.parentPrescription = parent;
            Initialize(cmd);
        }

        public int[] Periods { get; private set; }

        public double[] TrailRatios { get; private set; }
        /// <summary>Gets the trail ratio based upon the number of cut entries that have been made. Read-only.</summary>
        public double TrailRatio
        {
            get
            {
                // With no trail ratios set, no trails are cut.
                if (this.TrailRatios == null || this.TrailRatios.Length == 0) return 0;
                // Ratios are indexed by how many cuts this group has made; past the end the last
                // one repeats. With {0.2, 0.1}, the third cut uses 0.1.
                if (this.Entries >= this.TrailRatios.Length) return this.TrailRatios.Last();
                return this.TrailRatios[this.Entries];
            }
        }

        public RetentionStatementGroup Retention { get; private set; }

        public PriorityRule CutPriority { get; private set; }

        /// <summary>Numer of entries under this group.</summary>
        internal int Entries { get; set; }


        private void Initialize(SOLTAZO.Management.Command.CmdLine cutCmd)
        {
            if (cutCmd.HasArguments)
                this.Periods = cutCmd.CastArgumentsToInt<int>();
            else this.Periods = new[] { 0 };


            if (cutCmd.HasChildCmds)
            {
                foreach (var childCmd in cutCmd.ChildCmds)
                {
                    CutGroup.CutCommandKeys k = childCmd.ParseKey<CutCommandKeys>();
                    switch (k)
                    {
                        case CutCommandKeys.Trails:
                            // A repeated Trails key replaces the earlier ratios, while a repeated
                            // Priority or Retention key throws.
                            this.TrailRatios = childCmd.CastArguments<double>();
                            break;
                        case CutCommandKeys.Priority:
                            if (CutPriority != null) throw new CmdException("'{0}' has already been defined for this cut group.", childCmd, CutCommandKeys.Priority);
                            CutPriority = PriorityRule.Parse(childCmd, parentPrescription);
                            Dispatch.Message("'{0}' cut priority = {1}", parentPrescription.Name, CutPriority.ToString());
                           break;
                       case CutCommandKeys.Retention:
                            if(Retention != null) throw new CmdException("'{0}' has already been defined for CUT statement in Action '{1}'.", childCmd, CutCommandKeys.Retention, this.parentPrescription.Name);
                            Retention = new SOLTAZO.Management.Actions.RetentionStatementGroup(childCmd, parentPrescription);
                            break;

                        default:
                            throw new Command.CmdException("Command '{0}' is recognized, but not implemented. This error should not occur, contact developer.",childCmd, k);
                    }
                }
            }


            // validate that priorities are set
            if (this.CutPriority == null)
                this.CutPriority = new PriorityRule(this.parentPrescription);
        }


        /// <summary>Performs  a cut</summary>
        /// <param name="s"></param>
        /// <returns>The total number of trees cut.</returns>
        public double Cut(IStand s)
        {
            double cutTotal = 0;
            // No retention and cutting on 100% of the stand.
            if (Retention == null || this.Retention.HasNone || TrailRatio >= 1)
            {
                // cut all trees on stand
                foreach (ITree t in s.GetTrees())
                {
                    t.StemsToCut = t.Stems;
                    cutTotal += t.Stems;
                }
            }
            else // retention rules are present, or trails, or both!
            {
                // Cut specified trails on entire stand
                if (TrailRatio > 0)
                {
                    Dispatch.Message("Trails cut on {0}% of stand area.", TrailRatio * 100.0);
                    foreach (ITree tree in s.GetTrees())
                        tree.StemsToCut = Math.Max(tree.Stems * TrailRatio, tree.StemsToCut);
                }

                // Bin sort based upon priorities and retain trees as needed
                List<TreePartition> binSortedTrees = this.CutPriority.BinSort(s.GetTrees());
                Retention.RetainTrees(binSortedTrees);

                // A tree is placed in cutting list multiple times based upon its value/tally sorting. Consolidate 
                var entries = from e in binSortedTrees
                            group e by e.Tree;

                foreach (var treeGroup in entries)
                {
                    double tbc = 0;
                    foreach (var treeEntry in treeGroup)
                    {
                        // Partitions fully retained add nothing to the tree's cut count.
                        if (treeEntry.ToRetain < treeEntry.Live)        // if tree is subject to cut under priority directive
                            tbc += treeEntry.Live - treeEntry.ToRetain; // cut tally accrues # live - # to retain
                    }
                    
                    // A tree whose partitions are all retained keeps whatever StemsToCut it had,
                    // including a trail amount. Otherwise that amount is replaced by tbc rather
                    // than maxed with it.
                    if (tbc > 0)
                    {
                        treeGroup.Key.StemsToCut = tbc;
                        cutTotal += tbc;
                    }
                }
            }
            // Advances the index TrailRatio reads from, so the next cut uses the next ratio. Reset
            // sets it back to the first.
            this.Entries++;
            return cutTotal;
        }

        internal void Reset()
        {
            this.Entries = 0;
        }
    }
}
