/*
 * Acts as the snag model the stand model sees and hands each prediction to one chosen
 * implementation, either STAMAN or Ontario 2006. Setting ModelType builds a new implementation and
 * copies MinDBH, MaxAge and Compress into it. The overridden setters keep the wrapped model in
 * step after that. Fall rates coming back are clamped to the range 0 to 1.
 */
using SOLTAZO.CommonModels;
using SOLTAZO.CommonModels.Snags;
using System;
using System.Collections.Generic;

namespace SOLTAZO.AcadianModels.Snags
{
    public sealed class AcadianSnagModel : BaseSnagModel
    {
        public enum SnagModelTypes
        {
            STAMAN,
            Ontario2006
        }
        private SnagModelTypes modelType;

        public AcadianSnagModel(AcadianStandModel parent) : base(parent)
        {
            // Setting ModelType here creates the STAMAN implementation before any prediction can
            // be made.
            ModelType = SnagModelTypes.STAMAN;
            Model.MinDBH = MinDBH;
        }

        #region Commandables
        [Commandable("Any snags thinner than this DBH threshold will be ignored on record loading and during simulation; default = 9999 (i.e., do not track snags)")]
        public override short MinDBH
        {
            get { return base.MinDBH; }
            set
            {
                base.MinDBH = value;
                // Model stays null until ModelType has been assigned, so the forward is skipped
                // before that.
                if (Model != null)
                    Model.MinDBH = value;
            }
        }

        [Commandable("Snags older than this limit will be removed from the Snag List; default = 50.")]
        public override short MaxAge
        {
            get { return base.MaxAge; }
            set
            {
                base.MaxAge = value;
                if (Model != null)
                    Model.MaxAge = value;
            }
        }

        [Commandable("If true, similar snag records will be combined and averaged to improve performance during simulation; default = TRUE.")]
        public override bool Compress
        {
            get { return base.Compress; }
            set
            {
                base.Compress = value;
                if (Model != null)
                    Model.Compress = value;
            }
        }
        
        [Commandable("Model types. Set this property to change the underlying model used.")]
        public SnagModelTypes ModelType
        {
            get { return modelType; }
            // A new implementation is built on every assignment. modelType changes only after the
            // constructor succeeds, so a failed switch keeps the previous type name.
            set
            {            
                try
                {
                    switch (value)
                    {
                        case SnagModelTypes.STAMAN:
                            Model = new SnagModel_STAMAN(MainModel);
                            break;
                        case SnagModelTypes.Ontario2006:
                            Model = new SnagModel_Ontario2006(MainModel);
                            break;
                        default:
                            throw new VariantException("Unknown snag model '{0}'.", value);
                    }

                    modelType = value;
                    Model.MinDBH = MinDBH;
                    Model.MaxAge = MaxAge;
                    Model.Compress = Compress;
                }
                catch (VariantException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new VariantException("Failed to initialize snag model '{0}'.", ex, value);
                }
            }
        }

        [Commandable("Model in use.")]
        public BaseSnagModel Model { get; private set; }
        #endregion

        public override byte PredictNextDecayClass(ITree tree)
        {
            return Model.PredictNextDecayClass(tree);
        }

        /// <summary>
        /// Clamping is done here because an implementation may return values outside 0 to 1.
        /// STAMAN, for example, returns its linear predictor directly.
        /// </summary>
        public override double PredictFallRate(ITree tree)
        {
            double rate = Model.PredictFallRate(tree);            
            if(rate < 0.0)
                return 0.0;
            if(rate > 1)
                return 1.0;
            return rate;
        }

        public override List<ITree> PredictInventory(IStand stand)
        {
            return Model.PredictInventory(stand);
        }
    }
}
