/*
 * Picks one of several background-mortality models and forwards stand mortality calls to it.
 * Setting ModelType builds the matching model around the shared AcadianStandModel, sets ALine to
 * 0.85 and records the choice. SetBackgroundRates then delegates to Model. The constructor selects
 * CRH2017, so Model is set before any call.
 */
#region

using System;
using SOLTAZO.CommonModels;

#endregion

namespace SOLTAZO.AcadianModels.Mortality;

public sealed class AcadianMortalityModel : BaseMortalityModel
{
    #region ENUMS

    public enum MortalityModelTypes
    {
        STAMAN,
        ARW2012,
        JAK2012,
        JAK2013,
        CRH2017
    }

    #endregion

    private MortalityModelTypes modelType;

    /// <summary>
    /// The base constructor stores parent as MainModel first, which the ModelType setter needs when
    /// it builds the selected model.
    /// </summary>
    public AcadianMortalityModel(AcadianStandModel parent) : base(parent) 
    {
      ModelType = MortalityModelTypes.CRH2017;
    }

    [Commandable("Set this property to change the underlying model used.")]
    public MortalityModelTypes ModelType
    {
        get => modelType;
        set
        {
            try
            {
                // Every listed type sets ALine to the same value; only an enum value outside the
                // declared members reaches the default branch.
                switch (value)
                {
                    case MortalityModelTypes.CRH2017:
                        Model = new MortalityModel_CRH2017gnls(MainModel);
                        MainModel.ALine = 0.85;
                        break;
                    case MortalityModelTypes.JAK2013:
                        Model = new MortalityModel_JAK2013(MainModel);
                        MainModel.ALine = 0.85;
                        break;
                    case MortalityModelTypes.JAK2012:
                        Model = new MortalityModel_JAK2012(MainModel);
                        MainModel.ALine = 0.85;
                        break;
                    case MortalityModelTypes.ARW2012:
                        Model = new MortalityModel_ARW2012(MainModel);
                        MainModel.ALine = 0.85;
                        break;
                    case MortalityModelTypes.STAMAN:
                        Model = new MortalityModel_STAMAN(MainModel);
                        MainModel.ALine = 0.85;
                        break;
                    default:
                        throw new VariantException("Unknown mortality model '{0}'.", value);
                }

                // Recorded only after the new model is built, so a failed construction leaves the
                // previous type reported.
                modelType = value;
            }
            catch (VariantException)
            {
                // Rethrows VariantException unchanged so the unknown-model message is not wrapped
                // again.
                throw;
            }
            catch (Exception exc)
            {
                // Any other failure is wrapped with the requested type name and kept as the inner
                // exception.
                throw new VariantException("Failed to initialize mortality model '{0}'.", exc, value);
            }
        }
    }

    [Commandable("Model in use.")]
    public BaseMortalityModel Model { get; private set; }

    public override void SetBackgroundRates(AcadianStand stand)
    {
      Model.SetBackgroundRates(stand);
    }
    
}
