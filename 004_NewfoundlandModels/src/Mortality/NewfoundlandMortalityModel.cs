using SOLTAZO.CommonModels;

namespace SOLTAZO.NewfoundlandModels.Mortality
{
  public sealed class NewfoundlandMortalityModel : BaseMortalityModel
  {
    private MortalityModelTypes modelType;

    /// <summary>
    /// Eumeration of mortality model types.
    /// </summary>
    public enum MortalityModelTypes
    {
      /// <summary>
      /// Starts at 1, so the enum default 0 is not a member, and the setter rejects it.
      /// </summary>
      NL_CRH2024 = 1
    }

    public NewfoundlandMortalityModel(NewfoundlandStandModel parent) : base(parent) => ModelType = MortalityModelTypes.NL_CRH2024;

    [Commandable("Set this property to change the underlying model used.")]
    public MortalityModelTypes ModelType
    {
      get => modelType;
      set
      {
        try
        {
          if (value == MortalityModelTypes.NL_CRH2024)
          {
            Model = new MortalityModel_NL_CRH2024gnls(MainModel);
            // Each time this type is set, ALine is reset to 0.85, overwriting any value set
            // earlier.
            MainModel.ALine = 0.85;
          }
          else
            throw new VariantException("Unknown mortality model \'{0}\'.", value);

          // Reached only if construction succeeded. A failing constructor leaves Model, ALine and
          // modelType unchanged.
          modelType = value;
        }
        catch (VariantException)
        {
          // Just rethrow this kind of exception as there is enough information.
          throw;
        }
        catch (System.Exception e)
        {
          // Try to catch the situation quickly so it's easier to debug later.
          throw new VariantException("Failed to initialize mortality model \'{0}\'.", e, value);
        }
      }
    }

    [Commandable("Model in use.")]
    public BaseMortalityModel Model { get; private set; }

    public override void SetBackgroundRates(NewfoundlandStand stand) => Model.SetBackgroundRates(stand);
  }
}
