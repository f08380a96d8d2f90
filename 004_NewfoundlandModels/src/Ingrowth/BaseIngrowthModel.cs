using SOLTAZO.CommonModels;
using System.Collections.Generic;

namespace SOLTAZO.NewfoundlandModels.Ingrowth
{
  /// <summary>
  /// Base for ingrowth models. Each keeps the stand model it was created with.
  /// </summary>
  public abstract class BaseIngrowthModel
  {
    protected readonly NewfoundlandStandModel MainModel;

    public BaseIngrowthModel(NewfoundlandStandModel parent) => MainModel = parent;

    /// <summary>
    /// Prediction (and realization if random) of total annual ingrowth.
    /// </summary>
    public abstract List<NewfoundlandTree> GetIngrowth(NewfoundlandStand stand);
  }
}
