using SOLTAZO.CommonModels;
using System;
using System.Collections.Generic;

namespace SOLTAZO.NewfoundlandModels.Ingrowth
{
  /// <summary>
  /// Wrapper that is itself an ingrowth model and forwards calls to the model picked by ModelType.
  /// </summary>
  public sealed class NewfoundlandIngrowthModel : BaseIngrowthModel
  {
    private IngrowthModelTypes modelType;

    /// <summary>
    /// Eumeration of ingrowth model types.
    /// </summary>
    public enum IngrowthModelTypes
    {
      ARW2012
    }

    /// <summary>
    /// Goes through the setter, so Model is built before any call to GetIngrowth.
    /// </summary>
    public NewfoundlandIngrowthModel(NewfoundlandStandModel parent) : base(parent) => ModelType = IngrowthModelTypes.ARW2012;

    [Commandable("Model types. Set this property to change the underlying model used.")]
    public IngrowthModelTypes ModelType
    {
      get => modelType;
      set
      {
        try
        {
          if (value == IngrowthModelTypes.ARW2012)
            Model = new IngrowthModel_ARW2012(MainModel);
          else
            throw new VariantException("Unknown ingrowth model \'{0}\'.", value);

          // Stored only after Model was built. If construction throws, both Model and modelType
          // keep their previous values.
          modelType = value;
        }
        catch (VariantException)
        {
          // Just rethrow this kind of exception as there is enough information.
          throw;
        }
        catch (Exception e)
        {
          // Try to catch the situation quickly so it's easier to debug later.
          throw new VariantException("Failed to initialize ingrowth model \'{0}\'.", e, value);
        }
      }
    }

    [Commandable("Model in use.")]
    public BaseIngrowthModel Model { get; private set; }

    public override List<NewfoundlandTree> GetIngrowth(NewfoundlandStand stand) => Model.GetIngrowth(stand);
  }
}
