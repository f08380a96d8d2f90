/*
 * Declares a sealed simulation over the Acadian stand, tree and stand-model types, whose test
 * simply defers to the base.
 */
using SOLTAZO.CommonModels;
using SOLTAZO.CommonModels.Stocking;

namespace SOLTAZO.AcadianModels {
    public sealed class AcadianSimulation : Simulation<AcadianStandModel, AcadianStand, AcadianTree> {
        protected override void Test(int seed) {
            base.Test(seed);
        }

    }
}
