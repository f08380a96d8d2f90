/*
 * Stores per-tree biomass by component and declares the contract for models that compute it from
 * species and DBH, with a second overload that also takes height.
 */
namespace SOLTAZO.AcadianModels.Biomass
{
    public struct TreeBiomass
    {
        public double Foliage;        // Tons
        public double Branches;        // Tons
        public double StemBark;        // Tons
        public double StemWood;        // Tons
        public double CoarseRoots;       // Tons
        public double FineRoots;       // Tons
        
        /// <summary>
        /// The summary properties are recomputed from the six stored components on every read, so
        /// changing one component changes every total that includes it.
        /// </summary>
        public double Crown            // Tons
        {
            get { return this.Foliage + this.Branches; }
        }

        public double Bole             // Tons
        {
            get { return this.StemBark + this.StemWood; }
        }

        /// <summary>
        /// Equals Crown plus Bole, and Total adds the two root components to it.
        /// </summary>
        public double AboveGround
        {
            get { return this.Foliage + this.Branches + this.StemBark + this.StemWood; }
        }

        public double BelowGround
        {
            get { return this.CoarseRoots + this.FineRoots; }
        }

        public double Total
        {
            get { return this.AboveGround + this.BelowGround; }
        }
    }

    public abstract class BiomassModel
    {
        protected BiomassModel() { }

        public abstract TreeBiomass GetBiomass(CommonModels.TreeSpecies species, double dbh);

        public abstract TreeBiomass GetBiomass(CommonModels.TreeSpecies species, double dbh, double height);
    }
}
