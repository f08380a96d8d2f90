namespace SOLTAZO.CommonModels.Grade
{
    /// <summary>
    /// Represents the foundation for a model that predicts the grade that a tree will record (e.g., A2 pulpwood) at its harvest time.
    /// Used where tree grades are not recorded on site. Grade models in general are experimental, and not fully verified.
    /// </summary>
    public abstract class GradeModel
    {
        public GradeModel(string name)
        {
            this.Name = name;
        }
        
        /// <summary>
        /// Name is set once by the constructor, and the private setter keeps it fixed for the
        /// model's lifetime.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Updates the trees' log lengths, diameters and defects in stand for a given species.
        /// </summary>
        protected internal abstract void Update(IStand stand, int randomLimit);
    }
}
