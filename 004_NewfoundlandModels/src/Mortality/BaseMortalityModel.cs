/*
 * Abstract mortality-model base that stores the parent stand model and requires subclasses to set
 * a stand's background rates.
 */
namespace SOLTAZO.NewfoundlandModels.Mortality
{
    public abstract class BaseMortalityModel
    {
        protected readonly NewfoundlandStandModel MainModel;

        public BaseMortalityModel(NewfoundlandStandModel parent) {
            this.MainModel = parent;
        }

        public abstract void SetBackgroundRates(NewfoundlandStand stand);
    }
}
