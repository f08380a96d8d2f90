/*
 * Defines the stand tests a prescription uses to decide whether a stand is operable. Each concrete
 * statement computes one measure and checks it with InBounds. Stand attributes (cycle, year, age)
 * are read straight from the stand. The other measures use the stand-level value when no tree
 * conditions are given. With conditions, they sum the measure over the trees that pass
 * InBounds(t). A percent statement divides that sum by the stand total, so tree conditions are
 * required except for RD.
 */
using System;

using SOLTAZO.Management.Command;

namespace SOLTAZO.Management.Actions
{
  /// <summary>
  /// Base for a single stand test; subclasses supply the measure through IsOperable and the unit
  /// factor through MetricConversionFactor.
  /// </summary>
  internal abstract class OperableStatement : BoundedStatement
  {
    private const OperatorArgs EqualityFlags = OperatorArgs.EqualTo | OperatorArgs.GreaterThan | OperatorArgs.LessThan
            | OperatorArgs.GreaterOrEqualTo | OperatorArgs.LessOrEqualTo | OperatorArgs.Between;

    /// <summary>
    /// Returns true when the stand's value for this measure lies within the statement's bounds.
    /// </summary>
    public abstract bool IsOperable(SOLTAZO.CommonModels.IStand stand);

    /// <summary>
    /// The two flags tell the base whether percent values and tree conditions may be given; the
    /// remaining base flag is always false for operability statements.
    /// </summary>
    public OperableStatement(CmdLine c, UnitSystems units, SOLTAZO.CommonModels.TreeSpeciesList species, bool ratioEnabled = true, bool conditionsEnabled = true)
            : base(c, units, species, ratioEnabled, false, conditionsEnabled) { }

    protected override OperatorArgs ValidOperators => OperatorArgs.EqualTo | OperatorArgs.GreaterThan | OperatorArgs.LessThan | OperatorArgs.GreaterOrEqualTo | OperatorArgs.LessOrEqualTo | OperatorArgs.Between;

    protected override void Initialize(CmdLine c)
    {
      // Base parsing runs first so IsRatio and HasConditions reflect the command before the check
      // below.
      base.Initialize(c);

      // Percentages require conditional tree selection, except for RD, which is relative to maximum density
      if (this.IsRatio && !HasConditions && !(this is OperableRD))
      {
        throw new CmdException("Cannot use percent arguments in operability statements without conditional tree selection arguments. The only exception to this rule is for RD (relative density constraints)", Command);
      }
    }
  }

  internal abstract class OperableStandAttribute : OperableStatement
  {
    /// <summary>
    /// Stand attributes use metric units and no species list, and allow neither percentages nor
    /// tree conditions, so IsOperable compares the raw attribute with a factor of 1.
    /// </summary>
    public OperableStandAttribute(CmdLine c)
        : base(c, UnitSystems.Metric, null, false, false) { }

    protected override double MetricConversionFactor => 1;
  }

  #region CYCLE
  internal sealed class OperableCycle : OperableStandAttribute
  {
    public OperableCycle(CmdLine c) : base(c) { }

    /// <summary>
    /// The cycle is tested as its integer value.
    /// </summary>
    public override bool IsOperable(SOLTAZO.CommonModels.IStand stand) => InBounds((int)stand.Cycle);
  }
  #endregion

  #region YEAR
  internal sealed class OperableYear : OperableStandAttribute
  {
    public OperableYear(CmdLine c) : base(c) { }

    /// <summary>
    /// Tests the cycle's StartYear rather than the cycle number.
    /// </summary>
    public override bool IsOperable(SOLTAZO.CommonModels.IStand stand) => InBounds(stand.Cycle.StartYear);
  }
  #endregion

  #region AGE
  internal sealed class OperableAge : OperableStandAttribute
  {
    public OperableAge(CmdLine c) : base(c) { }

    public override bool IsOperable(SOLTAZO.CommonModels.IStand stand) => InBounds(stand.Age);
  }
  #endregion

  #region TREES
  internal sealed class OperableTrees : OperableStatement
  {
    // CONSTRUCTOR: TREES
    public OperableTrees(CmdLine c, UnitSystems units, SOLTAZO.CommonModels.TreeSpeciesList species)
            : base(c, units, species, true, true) { }

    /// <summary>
    /// Each statement names its own conversion factor; unitless measures such as RD, and the stand
    /// attributes, use 1.
    /// </summary>
    protected override double MetricConversionFactor => UnitConversions.acre_To_ha;

    // FUNCTION: TREES
    public override bool IsOperable(SOLTAZO.CommonModels.IStand stand)
    {
      // Without conditions the stand-level density is tested directly; with them, only stems of
      // trees passing InBounds(t) are summed.
      if (!HasConditions)
      {
        return InBounds(stand.Calc(CommonModels.StandMeasure.TreeDensity, 0));
      }

      double amount = 0;
      foreach (SOLTAZO.CommonModels.ITree t in stand.GetTrees())
      {
        if (InBounds(t))
        {
          amount += t.Stems;
        }
      }

      // A percent value turns the sum into a share of stand density; e.g. 50 selected stems out of
      // 200 gives 0.25 before InBounds. A zero sum skips the division, so it is tested as 0 rather
      // than as 0 divided by a possibly zero total.
      if (amount > 0 && IsRatio)
      {
        amount /= stand.Calc(CommonModels.StandMeasure.TreeDensity, 0);
      }
      return InBounds(amount);
    }
  }
  #endregion

  #region BA
  internal sealed class OperableBA : OperableStatement
  {
    // CONSTRUCTOR: BA
    public OperableBA(CmdLine c, UnitSystems units, SOLTAZO.CommonModels.TreeSpeciesList species)
            : base(c, units, species, true, true) { }

    protected override double MetricConversionFactor => UnitConversions.ft2ac_To_m2ha;

    // FUNCTION: BA
    public override bool IsOperable(SOLTAZO.CommonModels.IStand stand)
    {
      // Return stand-level
      if (!HasConditions)
      {
        return InBounds(stand.Calc(CommonModels.StandMeasure.BasalArea, 0));
      }

      // Statement specific BA
      double amount = 0;

      foreach (SOLTAZO.CommonModels.ITree t in stand.GetTrees())
      {
        if (InBounds(t))
        {
          // Each record's basal area counts once per stem it represents.
          amount += t.BA * t.Stems;
        }
      }

      if (amount > 0 && IsRatio)
      {
        amount /= stand.Calc(CommonModels.StandMeasure.BasalArea, 0);
      }
      
      return InBounds(amount);
    }
  }
  #endregion

  #region RD
  internal sealed class OperableRD : OperableStatement
  {
    // CONSTRUCTOR: RD
    public OperableRD(CmdLine c, UnitSystems units, SOLTAZO.CommonModels.TreeSpeciesList species)
            : base(c, units, species, true, false) 
    {
      // The base constructor has already parsed the command, so IsRatio and HasConditions are set
      // when these checks run.
      if (!IsRatio)
        throw new CmdException("Relative Density (RD) variable value must be expressed as a percentage (X%) of maximum density in operability statements.", Command);

       if (HasConditions)
        throw new CmdException("Relative density cannot use conditional tree constraints in operability statements because relative density is 'relative' to a Variant-dependent predermined minimim diameter threshold used to define the maximim stand density index equation, and therefore must consider all trees above this threshold. \r\n\r\nRetention statements, on the otherhand, can use conditional tree constraints (filters), if desired, to calculate relative density contribution of different cohorts of trees.", Command);
    }

    protected override double MetricConversionFactor => 1;

    // FUNCTION: RD
    public override bool IsOperable(SOLTAZO.CommonModels.IStand stand)
    {
      if (!HasConditions)
      {
        return InBounds(stand.Calc(CommonModels.StandMeasure.RelativeDensity, 0));
      }

      // Tree-level sums need a stocking object that implements IAdditiveStocking; any other
      // stocking model raises a CmdException.
      SOLTAZO.CommonModels.Stocking.IAdditiveStocking mgr = stand.Stocking as SOLTAZO.CommonModels.Stocking.IAdditiveStocking;

      if (mgr == null)
      {
        throw new CmdException("Cannot use variable '{0}' in operability statement because this model's underlying stocking relationship is not additive at the tree level.",
            Command, OperableStatementGroup.CommandKeys.RD);
      }

      double sum = 0;

      foreach (SOLTAZO.CommonModels.ITree t in stand.GetTrees())
      {
        if (InBounds(t))
        {
          sum += mgr.GetStockingFactor(t) * t.Stems;
        }
      }

      double relativeDensity = sum / (mgr as SOLTAZO.CommonModels.Stocking.IStockingLimit).Maximum;

      return InBounds(relativeDensity);
    }
  }
  #endregion

  #region GTV
  internal sealed class OperableGTV : OperableStatement
  {
    // CONSTRUCTOR: GTV
    public OperableGTV(CmdLine c, UnitSystems units, SOLTAZO.CommonModels.TreeSpeciesList species)
            : base(c, units, species, true, true) { }

    protected override double MetricConversionFactor => UnitConversions.ft3ac_To_m3ha;

    // FUNCTION: GTV
    public override bool IsOperable(SOLTAZO.CommonModels.IStand stand)
    {
      if (!HasConditions)
      {
        return InBounds(stand.Calc(CommonModels.StandMeasure.GrossTotalVolume, 0));
      }

      double amount = 0;
      foreach (SOLTAZO.CommonModels.ITree t in stand.GetTrees())
      {
        if (InBounds(t))
        {
          // Gross volume per tree comes from the stand's model via PredictVolume(t, false),
          // weighted by stems; the percent step below works as in the Trees statement.
          amount += (t.Stand.Model.PredictVolume(t, false) * t.Stems);
        }
      }

      if (amount > 0 && IsRatio)
      {
        amount = amount /= stand.Calc(CommonModels.StandMeasure.GrossTotalVolume, 0);
      }

      return InBounds(amount);
    }
  }
  #endregion

  #region GMV
  internal sealed class OperableGMV : OperableStatement
  {
    // CONSTRUCTOR: GMV
    public OperableGMV(CmdLine c, UnitSystems units, SOLTAZO.CommonModels.TreeSpeciesList species)
            : base(c, units, species, true, true) { }

    protected override double MetricConversionFactor => UnitConversions.ft3ac_To_m3ha;

    // FUNCTION: GMV
    public override bool IsOperable(SOLTAZO.CommonModels.IStand stand)
    {
      if (!HasConditions)
      {
        return InBounds(stand.Calc(CommonModels.StandMeasure.NetMerchantableVolume, 0));
      }

      double amount = 0;
      foreach (SOLTAZO.CommonModels.ITree t in stand.GetTrees())
      {
        if (InBounds(t))
        {
          // Same as GTV but with PredictVolume(t, true), and the stand-level total comes from
          // NetMerchantableVolume.
          amount += (t.Stand.Model.PredictVolume(t, true) * t.Stems);
        }
      }

      if (amount > 0 && IsRatio)
      {
        amount = amount /= stand.Calc(CommonModels.StandMeasure.NetMerchantableVolume, 0);
      }
      return InBounds(amount);
    }
  }
  #endregion

  #region QMD
  internal sealed class OperableQMD : OperableStatement
  {
    // CONSTRUCTOR: QMD
    public OperableQMD(CmdLine c, UnitSystems units, SOLTAZO.CommonModels.TreeSpeciesList species)
            : base(c, units, species, false, true) { }

    protected override double MetricConversionFactor => UnitConversions.inch_To_cm;

    // FUNCTION: QMD
    public override bool IsOperable(SOLTAZO.CommonModels.IStand stand)
    {
      if (!HasConditions)
      {
        return InBounds(stand.Calc(CommonModels.StandMeasure.QuadraticMeanDiameter, 0));
      }

      double ba = 0, stems = 0;

      foreach (SOLTAZO.CommonModels.ITree t in stand.GetTrees())
      {
        if (InBounds(t))
        {
          // QMD weights by the stems remaining after the planned cut, where the other statements
          // use Stems.
          double s = t.StemsAfterCut();
          ba += t.BA * s;
          stems += s;
        }
      }

      // Square root of total basal area over stems times the constant; e.g. ba 0.7854 over 100
      // stems gives sqrt(0.7854 / 0.007854) = 10. No selected stems yields 0.
      double q = stems <= 0.0 ? 0.0 : Math.Sqrt(ba / (0.00007854 * stems));
      return InBounds(q);
    }
  }
  #endregion

  #region LHT
  internal sealed class OperableLHT : OperableStatement
  {
    // CONSTRUCTOR: LHT
    public OperableLHT(CmdLine c, UnitSystems units, SOLTAZO.CommonModels.TreeSpeciesList species)
            : base(c, units, species, false, true) { }

    protected override double MetricConversionFactor => UnitConversions.ft_To_m;

    // FUNCTION: LHT
    public override bool IsOperable(SOLTAZO.CommonModels.IStand stand)
    {
      if (!HasConditions)
      {
        return InBounds(stand.Calc(CommonModels.StandMeasure.LorenzHeightMetric, 0));
      }

      double ba, ba_sum = 0, ht_sum = 0;

      foreach (SOLTAZO.CommonModels.ITree t in stand.GetTrees())
      {
        if (InBounds(t))
        {
          // The assignment keeps this tree's total basal area in ba, so the next line weights its
          // height by it.
          ba_sum += (ba = (t.BA * t.Stems));
          ht_sum += t.Height * ba;
        }
      }

      // Basal-area-weighted mean height; e.g. BA 1 at height 20 and BA 3 at height 30 give (20 +
      // 90) / 4 = 27.5. Zero selected BA yields 0.
      double lht = (ba_sum == 0.0 ? 0.0 : ht_sum / ba_sum);
      return InBounds(lht);
    }
  }
  #endregion

  #region ATV
  internal sealed class OperableATV : OperableStatement
  {
    // CONSTRUCTOR: ATV
    public OperableATV(CmdLine c, UnitSystems units, SOLTAZO.CommonModels.TreeSpeciesList species)
            : base(c, units, species, false, true) { }

    protected override double MetricConversionFactor => UnitConversions.ft3_To_m3;

    // FUNCTION: ATV
    public override bool IsOperable(SOLTAZO.CommonModels.IStand stand)
    {
      if (!HasConditions)
      {
        return InBounds(stand.Calc(CommonModels.StandMeasure.AverageTreeVolume, 0));
      }

      double stems = 0, volumeSum = 0;

      foreach (SOLTAZO.CommonModels.ITree t in stand.GetTrees())
      {
        if (InBounds(t))
        {
          stems += t.Stems;
          // Average volume is total gross volume over total stems of the selected trees; zero
          // stems yields 0.
          volumeSum += (t.Stand.Model.PredictVolume(t, false) * t.Stems);
        }
      }

      double atv = (stems == 0 ? 0 : volumeSum / stems);
      return InBounds(atv);
    }
  }
  #endregion
}
