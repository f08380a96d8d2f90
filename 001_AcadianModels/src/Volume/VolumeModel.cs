using SOLTAZO.CommonModels;
using System.Collections.Generic;

namespace SOLTAZO.AcadianModels.Volume
{
    /// <summary>
    /// A volume model driver for the Acadian variant.  It holds one volume model
    /// per species of the parent stand model and predicts total or merchantable
    /// tree volume, either now or at the end of the cycle.
    /// </summary>
    public sealed class VolumeModel
    {
        private readonly AcadianStandModel ParentModel;

        /// <summary>
        /// Volume model references per species
        /// </summary>
        private readonly Dictionary<PlantCodes, IVolumeModel> SpeciesVolumeModels =
            new Dictionary<PlantCodes, IVolumeModel>();

        /// <summary>
        /// Models are built once from the species present now; a species added to the parent model
        /// later has no entry here.
        /// </summary>
        public VolumeModel(AcadianStandModel reference)
        {
            ParentModel = reference;

            foreach (var sp in ParentModel.Species)
            {
                // Dictionary.Add throws on a repeated code, so the parent's species list must not
                // contain the same code twice.
                SpeciesVolumeModels.Add(sp.Code, new HonerVolume(sp));
            }
        }

        /// <summary>
        /// The volume of one tree. With atCycleEnd, it uses the projected diameter and height
        /// instead of the current ones.
        /// </summary>
        public double GetVolume(ITree tree, bool merchantable, bool atCycleEnd = false)
        {
            if (atCycleEnd)
            {
                // The indexer throws KeyNotFoundException when the tree's species code was not
                // among the parent's species at construction.
                return SpeciesVolumeModels[tree.Species.Code].GetVolume(
                        tree.DBH_AtCycleEnd(),
                        tree.HeightAtCycleEnd(),
                        (merchantable) ? tree.Species.StumpHeight : 0.0f, // enforce no merch stipulation
                        (merchantable) ? tree.Species.TopDiameter : 0.0f // enforce no merch stipulation
                    );
            }

            // assume current.
            return SpeciesVolumeModels[tree.Species.Code].GetVolume(
                        tree.DBH,
                        tree.Height,
                        (merchantable) ? tree.Species.StumpHeight : 0.0f, // enforce no merch stipulation
                        (merchantable) ? tree.Species.TopDiameter : 0.0f // enforce no merch stipulation
                    );
        }
    }
}
