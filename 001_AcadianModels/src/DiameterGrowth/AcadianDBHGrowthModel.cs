/*
 * Predicts a tree's yearly DBH increment by handing the work to one of four built-in growth
 * models, picked through ModelType, or to a user-supplied matrix model when one has been loaded.
 * Setting ModelType builds that model from the parent stand model. Any construction error comes
 * out as a VariantException. SetContext passes the stand on to the chosen model before predictions
 * are made. PredictIncrement then clamps the raw prediction to a minimum and to species limits.
 */
using SOLTAZO.AcadianModels.DiameterGrowth;
using SOLTAZO.CommonModels;
using SOLTAZO.CommonModels.Calibration;
using System;
using System.Collections.Generic;

namespace SOLTAZO.AcadianModels.DiameterGrowth
{
public sealed class AcadianDBHGrowthModel : BaseDBHGrowthModel
{
  public enum DBHIModelTypes { JAK2012, ARW2012, STAMAN, CRH2016 }

  private DBHIModelTypes modelType;
  private MatrixModel customModel;

  /// <summary>
  /// Going through the ModelType setter ensures Model is set before any SetContext or
  /// PredictIncrement call.
  /// </summary>
  public AcadianDBHGrowthModel(AcadianStandModel parent) : base(parent) =>
      ModelType = DBHIModelTypes.CRH2016;

  [Commandable("Model types. Set this property to change the underlying model used.")]
  public DBHIModelTypes ModelType
  {
    set
    {
      try
      {
        switch (value)
        {
          case DBHIModelTypes.JAK2012:
            Model = new DBHGrowthModel_JAK2012(MainModel);
            break;

          case DBHIModelTypes.ARW2012:
            Model = new DBHGrowthModel_ARW2012(MainModel);
            break;

          case DBHIModelTypes.STAMAN:
            Model = new DBHGrowthModel_STAMAN(MainModel);
            break;

          case DBHIModelTypes.CRH2016:
            Model = new DBHGrowthModel_CRH2016(MainModel);
            break;

          default:
            throw new VariantException("Unknown DBH increment model type '{0}'.", value);
        }
        // Assigned only after construction succeeds, so a failure keeps the previous type and
        // model.
        modelType = value;
      }
      catch (VariantException)
      {
        // Rethrown as is so that VariantExceptions from the switch are not wrapped a second time.
        throw;
      }
      catch (Exception ex)
      {
        throw new VariantException("Failed to initialize DBH increment model '{0}'.", ex, value);
      }
    }
    get => modelType;
  }

  [Commandable("Model in use.")]
  public BaseDBHGrowthModel Model { get; private set; }

  [Commandable("Updates/overrides DBHI model with a custom user defined SOLTAZO 'matrix' model.")]
  public void Update([AbsolutePath] string matrixModelFile)
  {
    customModel = new MatrixModel();
    customModel.Calibrate(matrixModelFile, MainModel.Species, (Dictionary<string, Func<ITree, double>>)null);
  }

  internal override void SetContext(AcadianStand stand)
  {
    base.SetContext(stand);

    Model.SetContext(stand);
  }

  internal override double PredictIncrement(AcadianTree tree)
  {
    // if the tree is too big we don't grow it
    if (tree.DBH > tree.Species.MaxDBH)
    {
      return 0d;
    }

    double modelIncrement;

    if (customModel != null)
    {
      modelIncrement = customModel.Predict(tree);
      // A NaN from the matrix model means it has no prediction for this tree, so the built-in
      // model is used instead.
      if (double.IsNaN(modelIncrement))
      {
        modelIncrement = Model.PredictIncrement(tree);
      }
    }
    else
    {
      modelIncrement = Model.PredictIncrement(tree);
    }

    // Non-positive and very small predictions both become the 0.05 floor.
    if (modelIncrement <= 0d)
    {
      modelIncrement = 0.05;
    }
    else
    {
      // limit the increment to a minimum of 0.05
      if (modelIncrement < 0.05)
      {
        modelIncrement = 0.05;
      }
    }

    // if the DBH + the increment would grow the tree larger than it's max DBH then limit the increment
    if (tree.DBH + modelIncrement * tree.Stand.Cycle.Years >= tree.Species.MaxDBH)
    {
      // For example, with MaxDBH 30, DBH 29, increment 0.3 and a 5-year cycle, 29 + 1.5 >= 30, so
      // the increment becomes min(1 / 5 = 0.2, MaxDBHIncrement).
      modelIncrement = Math.Min((tree.Species.MaxDBH - tree.DBH) / tree.Stand.Cycle.Years, tree.Species.MaxDBHIncrement);
    }

    // limit growth to max species DBH increment
    else if (modelIncrement > tree.Species.MaxDBHIncrement)
    {
      // The species cap is checked only when the tree is not near MaxDBH.
      modelIncrement = tree.Species.MaxDBHIncrement;
    }

    return modelIncrement;
  }
}
}
