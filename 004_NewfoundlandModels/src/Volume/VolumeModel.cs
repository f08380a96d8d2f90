/*
 * Calculates tree stem volume by delegating to one HonerVolume per species. The constructor fills
 * a dictionary from every species in the parent stand model. GetVolume looks up the tree's species
 * code and forwards current or cycle-end DBH and height.
 */
using SOLTAZO.CommonModels;
using System.Collections.Generic;

namespace SOLTAZO.NewfoundlandModels.Volume
{
    public sealed class VolumeModel
    {
        #region Fields
        private readonly NewfoundlandStandModel ParentModel;
        /// <summary>
        /// Keyed by plant code; a species listed twice in the parent model makes Add throw in the
        /// constructor.
        /// </summary>
        private readonly Dictionary<PlantCodes, IVolumeModel> SpeciesVolumeModels = new Dictionary<PlantCodes, IVolumeModel>();
        #endregion Fields

        #region Constructors

        public VolumeModel(NewfoundlandStandModel reference)
        {
            this.ParentModel = reference;
            foreach (var species in this.ParentModel.Species)
            {
                this.SpeciesVolumeModels.Add(species.Code, new HonerVolume(species));
            }
        }
        #endregion Constructors


        #region Volume

        /// <summary>
        /// Calculate stem volume for a tree.
        /// </summary>
        /// <param name="tree">Tree to calculate volume for</param>
        /// <param name="merchantable">Merchantable volume</param>
        /// <param name="atCycleEnd">Determines DBH and Height to use</param>
        public double GetVolume(ITree tree, bool merchantable, bool atCycleEnd = false)
        {
            // A tree whose species code was not in the parent model at construction makes the
            // lookup throw KeyNotFoundException. With merchantable false, stump and top are both
            // 0, so the result is HonerVolume's total times r1.
            if (atCycleEnd == true)
            {
                return this.SpeciesVolumeModels[tree.Species.Code].
                    GetVolume(tree.DBH_AtCycleEnd(),tree.HeightAtCycleEnd(),
                    merchantable ? tree.Species.StumpHeight : 0.0,
                    merchantable ? tree.Species.TopDiameter : 0.0);
            }
            else
            {
                return this.SpeciesVolumeModels[tree.Species.Code].
                    GetVolume(tree.DBH, tree.Height,
                    merchantable ? tree.Species.StumpHeight : 0.0,
                    merchantable ? tree.Species.TopDiameter : 0.0);
            }
        }
        

        #endregion
    }
}
