/*
 * Collects the recruitment statements under one recruit command and totals them for a stand. The
 * constructor stores the parent activity before Initialize runs, because Initialize builds one
 * RecruitOriginStatement per child command and passes that activity to each. Periods comes from
 * the command's integer arguments, or is a single zero entry when there are none.
 */
using SOLTAZO.CommonModels;
using SOLTAZO.Management.Command;
using System.Collections.Generic;

namespace SOLTAZO.Management.Actions
{
    // Group that controls all recruitment.
    internal sealed class RecruitGroup
    {
        private readonly Activity parentPrescription;

        public RecruitGroup(CmdLine cmd, Activity parent)
        {
            parentPrescription = parent;
            Statements = new List<RecruitOriginStatement>();
            Initialize(cmd);
        }

        public int[] Periods { get; private set; }

        public List<RecruitOriginStatement> Statements { get; private set; }

        private void Initialize(CmdLine recruitCmd)
        {
            if (recruitCmd.HasArguments)
            {
                this.Periods = recruitCmd.CastArgumentsToInt<int>();
            }
            else
            {
                // default to every year.
                Periods = new int[1];
            }

            if (recruitCmd.HasChildCmds)
            {
                foreach (var child in recruitCmd.ChildCmds)
                {
                    var recruitOrigin = new RecruitOriginStatement(child, parentPrescription);
                    Statements.Add(recruitOrigin);
                }
            }
        }

        /// <summary>
        /// Asks each statement to add its recruits to the stand and sums the Density value each one
        /// returns; with no statements the result is 0.
        /// </summary>
        public double Recruit(IStand s)
        {
            double recruits = 0;
            foreach (var org in Statements)
            {
                recruits += org.SubmitRecruits(s);
            }

            return recruits;
        }
    }
}
