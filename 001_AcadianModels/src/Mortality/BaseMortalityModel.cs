/*
 * Holds the shared parent model reference and the stand mortality-rate hook that each model
 * overrides.
 */
using SOLTAZO.CommonModels;

namespace SOLTAZO.AcadianModels.Mortality;

public abstract class BaseMortalityModel
{
    protected readonly AcadianStandModel MainModel;

    public BaseMortalityModel(AcadianStandModel parent) => MainModel = parent;

    public abstract void SetBackgroundRates(AcadianStand stand);
}
