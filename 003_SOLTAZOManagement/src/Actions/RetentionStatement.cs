using System;
using System.Collections.Generic;
using System.Linq;

using SOLTAZO.Management.Command;

namespace SOLTAZO.Management.Actions
{
  /// <summary>
  /// Base for retention targets. Each subclass defines how many units of its measure a given number
  /// of stems of a tree contributes. Out-of-bounds trees contribute 0.
  /// </summary>
  internal abstract class RetentionStatement : BoundedStatement
  {
    private const OperatorArgs OperatorFlags = OperatorArgs.Subtract | OperatorArgs.GreaterOrEqualTo;

    protected abstract double GetContribution(SOLTAZO.CommonModels.ITree tree, double stems);

    public RetentionStatement(CmdLine c, UnitSystems units, SOLTAZO.CommonModels.TreeSpeciesList species, bool ratioEnabled, bool conditionsEnabled = true)
            : base(c, units, species, ratioEnabled, false, conditionsEnabled) { }

    // Note: subtraction only applies to retention statement arguments like BA, GTV, and CCF - which are relative statements that can be expressed as a percentage of density
    protected override OperatorArgs ValidOperators => OperatorArgs.Subtract | OperatorArgs.GreaterOrEqualTo;

    /// <summary>
    /// Raises ToRetain on the partitions, visiting them in list order, until the target is met. It
    /// never lowers an existing ToRetain.
    /// </summary>
    internal virtual void SatisfyTarget(IList<TreePartition> trees)
    {
      double unconstrained = 0;

      // The total is only needed for ratios and subtraction
      if (IsRatio || Operator == OperatorArgs.Subtract)
      {
        // The total uses all live stems of in-bounds trees, whether retained or not.
        foreach (TreePartition t in trees)
          unconstrained += GetContribution(t.Tree, t.Live);

        // eg. 10% maximum BA retention - which should include ALL trees under consideration
        // Can therefore early return if zero
        if (unconstrained == 0)
          return;
      }

      // Calculate target
      double contributionTarget = LowerBound;

      if (Operator == OperatorArgs.Subtract)
      {
        if (!IsRatio)
        {
          // eg. subtract a relative amount to get our target maximum
          contributionTarget = unconstrained - LowerBound;

          // eg. subtracting 100 from 50=0%
          if (contributionTarget <= 0) return;
        }
        else
        {
          // For ratios, e.g. subtracting 0.1 leaves a target of 0.9 of the total.
          contributionTarget = 1 - LowerBound;
        }
        // Return if: 0% target
        if (contributionTarget <= 0)
          return;
      }

      // Calculate existing retained contribution
      double contribution = 0;
      // Retention already marked, e.g. by earlier statements, counts toward the target.
      foreach (TreePartition t in trees)
        if (t.ToRetain > 0)
          contribution += GetContribution(t.Tree, t.ToRetain);

      // Converts the retained amount to a fraction of the total, so it compares with a ratio
      // target.
      if (IsRatio)
        contribution /= unconstrained;

      // Already have what we need?
      if (contribution >= contributionTarget)
        return;

      // Attempt to get what we need - partitions are assumed to be in the correct order
      foreach (TreePartition t in trees)
      {
        double roomStems = t.RetentionRoom;
        double roomContribution = GetContribution(t.Tree, roomStems);

        if (roomContribution != 0)
        {
          if (IsRatio)
            roomContribution /= unconstrained;

          if (roomContribution + contribution >= contributionTarget)
          {
            // stop exactly where we need to - assumes all stems are the same size
            double ratio = (contributionTarget - contribution) / roomContribution;
            t.ToRetain += roomStems * ratio;
            // done - we've reached the target
            return;
          }
          else
          {
            contribution += roomContribution;
            // Marks every stem not already cut for retention, then continues to the next
            // partition.
            t.ToRetain = t.Live - t.ToCut;
          }
        }
      }
    }
  }

  #region TREES
  internal sealed class RetentionTrees : RetentionStatement
  {
    public RetentionTrees(CmdLine c, UnitSystems units, SOLTAZO.CommonModels.TreeSpeciesList species)
            : base(c, units, species, true, true) { }

    protected override double MetricConversionFactor => UnitConversions.acre_To_ha;

    /// <summary>
    /// Counts stems, so the target is a density.
    /// </summary>
    protected override double GetContribution(SOLTAZO.CommonModels.ITree tree, double stems) => InBounds(tree) ? stems : 0;
  }
  #endregion

  #region BA
  internal sealed class RetentionBA : RetentionStatement
  {
    public RetentionBA(CmdLine c, UnitSystems units, SOLTAZO.CommonModels.TreeSpeciesList species)
            : base(c, units, species, true, true) { }

    protected override double MetricConversionFactor => UnitConversions.ft2ac_To_m2ha;

    protected override double GetContribution(SOLTAZO.CommonModels.ITree tree, double stems) => InBounds(tree) ? (tree.BA * stems) : 0;
  }
  #endregion

  #region GTV
  internal class RetentionGTV : RetentionStatement
  {
    public RetentionGTV(CmdLine c, UnitSystems units, SOLTAZO.CommonModels.TreeSpeciesList species)
            : base(c, units, species, true, true) { }

    protected override double MetricConversionFactor => UnitConversions.ft3ac_To_m3ha;

    protected override double GetContribution(SOLTAZO.CommonModels.ITree tree, double stems) => InBounds(tree) ? tree.Stand.Model.PredictVolume(tree, false) * stems : 0;
  }
  #endregion

  #region GMV
  internal class RetentionGMV : RetentionGTV
  {
    public RetentionGMV(CmdLine c, UnitSystems units, SOLTAZO.CommonModels.TreeSpeciesList species)
            : base(c, units, species) { }

    /// <summary>
    /// Differs from GTV only in the flag passed to PredictVolume.
    /// </summary>
    protected override double GetContribution(SOLTAZO.CommonModels.ITree tree, double stems) => InBounds(tree) ? tree.Stand.Model.PredictVolume(tree, true) * stems : 0;
  }
  #endregion

  #region CCF
  internal sealed class RetentionCCF : RetentionStatement
  {
    public RetentionCCF(CmdLine c, UnitSystems units, SOLTAZO.CommonModels.TreeSpeciesList species)
            : base(c, units, species, true, true) { }

    protected override double MetricConversionFactor => 1;

    protected override double GetContribution(SOLTAZO.CommonModels.ITree tree, double stems) => InBounds(tree) ? tree.CCF * stems : 0;
  }
  #endregion

  #region RD
  internal class RetentionRD : RetentionStatement
  {
    public RetentionRD(CmdLine c, UnitSystems units, SOLTAZO.CommonModels.TreeSpeciesList species)
            : base(c, units, species, true, true) { }

    protected override double MetricConversionFactor => 1;

    protected override double GetContribution(SOLTAZO.CommonModels.ITree tree, double stems)
    {
      if (InBounds(tree))
      {
        // Throws only when an in-bounds tree is evaluated and the stand's stocking is not
        // additive.
        SOLTAZO.CommonModels.Stocking.IAdditiveStocking mgr = tree.Stand.Stocking as SOLTAZO.CommonModels.Stocking.IAdditiveStocking;
        if (mgr == null)
        {
          throw new CmdException("Cannot use retention variable '{0}' in retention statement because this model's underlying stocking relationship is not additive.",
              Command, RetentionStatementGroup.CommandKeys.RD);
        }
        return mgr.GetRelativeDensityFactor(tree) * stems;
      }
      return 0;
    }
  }
  #endregion

  #region STK
  internal class RetentionSTK : RetentionStatement
  {
    public RetentionSTK(CmdLine c, UnitSystems units, SOLTAZO.CommonModels.TreeSpeciesList species)
            : base(c, units, species, true, true) { }

    protected override double MetricConversionFactor => 1;

    protected override double GetContribution(SOLTAZO.CommonModels.ITree tree, double stems)
    {
      if (InBounds(tree))
      {
        SOLTAZO.CommonModels.Stocking.IAdditiveStocking mgr = tree.Stand.Stocking as SOLTAZO.CommonModels.Stocking.IAdditiveStocking;
        if (mgr == null)
        {
          throw new CmdException("Cannot use retention variable '{0}' in retention statement because this model's underlying stocking relationship is not additive.",
              Command, RetentionStatementGroup.CommandKeys.STK);
        }
        return mgr.GetStockingFactor(tree) * stems;
      }
      return 0;
    }
  }
  #endregion

  #region DISTRIBUTION J
  internal sealed class RetentionJ : RetentionStatement
  {
    public double Q { get; private set; }
    public double TargetBasalArea { get; private set; }
    public int MaximumDBH { get; private set; }
    public int DbhClassSize { get; private set; }

    private double[] DbhDensityTargets; // A target stem density for each DBH class size, ranging from 1 to max DBH limit

    public RetentionJ(CmdLine c, UnitSystems units, SOLTAZO.CommonModels.TreeSpeciesList species)
            : base(c, units, species, false, true)
    {
      // Q targets are grouped into 5-unit DBH classes in SatisfyTarget.
      DbhClassSize = 5;
    }

    protected override double MetricConversionFactor => 1;

    protected override OperatorArgs ValidOperators => OperatorArgs.Between;

    protected override void Initialize(CmdLine c)
    {
      // The base parses the bounds first. For Q, LowerBound holds the q factor and UpperBound
      // holds the residual basal area.
      base.Initialize(c);

      if (LowerBound < 1 || LowerBound > 2)
      {
        throw new CmdException("The first argument following the 'Q' command must be a number between 1 and 2 (q factor).", c);
      }
      if (UpperBound < 1 || UpperBound > 500)
      {
        throw new CmdException("The second argument following the 'Q' command must be a number between 1 and 500 (target residual basal area).", c);
      }

      Q = LowerBound;

      // The BA target is kept in metric. Other unit settings are assumed to already be metric.
      if (UserUnits == UnitSystems.English)
        TargetBasalArea = UpperBound * UnitConversions.ft2ac_To_m2ha;
      else
        TargetBasalArea = UpperBound;


      // check DBH ranges included in this selector (ie. Retention Q 1.4 200; with DBH <= 50.0;)
      if (TreeBounds != null)
      {
        foreach (TreePropertyBound t in TreeBounds)
        {
          // Only the first DBH bound's upper limit is used.
          if (t is DBHBound)
          {
            // The DBH limit must be a whole number, since the distribution is built from whole DBH values
            if (t.UpperBound % 1 != 0 || t.UpperBound < 1 || t.UpperBound > 200)
            {
              throw new CmdException("The maximum DBH limit for the Q distribution must be a whole number between 1 and 200.", c);
            }
            MaximumDBH = (int)t.UpperBound;
            break;
          }
        }
      }

      // MaximumDBH stays 0 when no DBH bound is given, so a DBH limit is mandatory.
      if (MaximumDBH < 1)
      {
        throw new CmdException("The Q command is missing an upper limit on DBH.\r\n\tExample: Q 1.4 18 with DBH <= 50\r\n\t1st argument = 'q' factor,"
            + "\r\n\t2nd argument = residual basal area target,\r\n\tand the last part of the statement defines the upper bound of the target DBH distributon.", c);
      }

      // Generate a distribution for each dbh size class, including the portion of BA that it will contribute to the total residual BA target
      DbhDensityTargets = GetQDistribution(Q, MaximumDBH, TargetBasalArea);
    }

    /// <summary>
    /// Returns target stems for each whole DBH from 1 to maxDBH, with index i holding DBH i + 1.
    /// The stems follow a reverse-J shape whose basal area sums to baTarget.
    /// </summary>
    private static double[] GetQDistribution(double q, int maxDBH, double baTarget)
    {
      double[] d = new double[maxDBH];
      double[] basalArea = new double[d.Length];
      double[] nAtLeast = new double[d.Length];
      double[] classBasalArea = new double[d.Length];
      double[] rD = new double[d.Length];
      double[] QdistBA = new double[d.Length];
      double[] QdistStems = new double[d.Length];

      for (int i = 0; i < d.Length; i++)
      {
        d[i] = i + 1;
        basalArea[i] = 0.00007854 * d[i] * d[i];
      }

      // Builds the counts from the largest DBH down. The largest gets 1 and each smaller DBH gets
      // q times the next, e.g. q = 1.5 over 3 DBHs gives 2.25, 1.5, 1.
      for (int i = d.Length - 1; i >= 0; i--)
      {
        if (i == d.Length - 1)
        {
          nAtLeast[i] = 1;
        }
        else
        {
          nAtLeast[i] = nAtLeast[i + 1] * q;
        }

        classBasalArea[i] = nAtLeast[i] * basalArea[i];
      }


      double sum = classBasalArea.Sum();
      for (int i = 0; i < d.Length; i++)
      {
        // Scales the relative shares so total basal area equals the target, then divides by basal
        // area per stem to get stems.
        QdistBA[i] = (classBasalArea[i] / sum) * baTarget;
        QdistStems[i] = (QdistBA[i] / basalArea[i]);
      }

      return QdistStems;
    }

    internal override void SatisfyTarget(IList<TreePartition> trees)
    {
      // Group the per-DBH targets into DBH class bins
      Dictionary<int, double> dbhClassTargets = new Dictionary<int, double>();

      // Sums the per-DBH targets into class bins, e.g. DBH 1 to 5 into bin 5 and DBH 6 to 10 into
      // bin 10.
      for (int x = 0; x < DbhDensityTargets.Length; x++)
      {
        int dbh = x + 1;
        int dbhBin = this.GetDBHClass(dbh);

        if (dbhClassTargets.ContainsKey(dbhBin))
        {
          dbhClassTargets[dbhBin] += DbhDensityTargets[x];
        }
        else
        {
          dbhClassTargets.Add(dbhBin, DbhDensityTargets[x]);
        }
      }

      // iterate the dbh class targets, calculating the amount of existing retention attained, and search for enough trees to reach the target in each dbh class
      foreach (var dbhBinTarget in dbhClassTargets)
      {
        // Retention already attained in this class
        double stemsAlreadyRetainedInClass = 0;

        foreach (TreePartition t in trees)
        {
          // Sum the quantity of trees already marked for retention
          if (t.ToRetain > 0 && dbhBinTarget.Key == this.GetDBHClass((t.Tree.DBH)))
            stemsAlreadyRetainedInClass += GetContribution(t.Tree, t.ToRetain);
        }

        // Check if target not already attained
        if (stemsAlreadyRetainedInClass < dbhBinTarget.Value)
        {
          // attempt to get what we need - partitions are assumed to be in the correct order
          foreach (TreePartition t in trees)
          {
            if (dbhBinTarget.Key == this.GetDBHClass(t.Tree.DBH))
            {
              double roomStems = t.RetentionRoom;
              double roomContribution = GetContribution(t.Tree, t.RetentionRoom);

              if (roomContribution != 0)
              {
                // Same proportional stop as the base class, applied within a single DBH bin.
                if (roomContribution + stemsAlreadyRetainedInClass >= dbhBinTarget.Value)
                {
                  // stop exactly where we need to - assumes all stems are the same size  
                  double ratio = (dbhBinTarget.Value - stemsAlreadyRetainedInClass) / roomContribution;
                  t.ToRetain += roomStems * (ratio);

                  // this dbh class is done - move on to the next dbh bin
                  break;
                }
                else
                {
                  stemsAlreadyRetainedInClass += roomContribution;
                  t.ToRetain = t.Live - t.ToCut;
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Helper method to quickly covert the original DBH value to a clean number based on the class size setting selected on the Retention tag
    /// </summary>
    /// <param name="dbh"></param>
    /// <returns></returns>
    private int GetDBHClass(double dbh)
    {
      return GetDBHClass(dbh, DbhClassSize);
    }

    /// <summary>
    /// Helper method to quickly covert the original DBH value to a clean number based on the provided class size
    /// </summary>
    /// <returns></returns>
    private static int GetDBHClass(double dbh, int classSize)
    {
      // Rounds up to the next class boundary, e.g. DBH 7.2 with a class size of 5 gives 10. An
      // exact multiple stays in its own class.
      return (int)Math.Ceiling(dbh / (double)classSize) * classSize;
    }

    protected override double GetContribution(SOLTAZO.CommonModels.ITree tree, double stems) => (InBounds(tree) ? stems : 0);
  }
  #endregion
}
