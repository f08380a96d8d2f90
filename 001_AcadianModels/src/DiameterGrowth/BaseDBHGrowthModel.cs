namespace SOLTAZO.AcadianModels.DiameterGrowth
{
using SOLTAZO.AcadianModels;
using SOLTAZO.CommonModels;

/// <summary>
/// Base class for all DBH Increment (DBHI) models. A DBHI model defines how
/// to predict diameter at breast height (inches/year) increments by species and
/// diameter (dbh).
/// </summary>
public abstract class BaseDBHGrowthModel
{
  /// <summary>
  /// Get the parent model
  /// </summary>
  protected readonly AcadianStandModel MainModel;

  /// <summary>
  /// Constructor initializing the DBHI model.
  /// </summary>
  /// <param name="parent">The main stand model.</param>
  public BaseDBHGrowthModel(AcadianStandModel parent)
  {
    MainModel = parent;
  }

  /// <summary>
  /// Set the DBH increment (inches/year) for each tree of a stand instance.
  /// </summary>
  /// <param name="stand"></param>
  public void SetIncrements(AcadianStand stand)
  {
    // Context is set once per stand before any tree is predicted, since PredictIncrement may read
    // values that SetContext stores. It still runs when the stand has no trees.
    SetContext(stand);
    foreach (var tree in stand.Trees)
    {
      // Each tree's previous DBHIncrement is replaced, not added to.
      tree.DBHIncrement = PredictIncrement(tree);
    }
  }

  /// <summary>
  /// Predict the DBH increment (inches/year) for an AcadianTree instance.
  /// </summary>
  /// <param name="tree"></param>
  internal abstract double PredictIncrement(AcadianTree tree);

  /// <summary>
  /// Use the defined stand context to predict DBH Increments for trees.
  /// </summary>
  /// <param name="stand"></param>
  internal virtual void SetContext(AcadianStand stand) { }
}
}
