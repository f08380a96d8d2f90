/*
 * Concrete amendments for diameter increment, height increment, height prediction, top-kill height
 * and mortality rate. Each takes its new value from the parsed function if one was given,
 * otherwise from GetAmendedValue. Most then clamp the value to a limit (zero, a species maximum,
 * breast height, or the 0–1 range) and blend it with the old value using the group's BlendRatio.
 * Clamping DBHI, HTI and HT issues a High-level warning through Dispatch, while mortality is
 * clamped silently. Top kill schedules a new height instead of blending.
 */
using System;

namespace SOLTAZO.Management.Actions
{
    sealed class AmendmentDBHI : AmendStatement
    {
        public AmendmentDBHI(AmendStatementGroup amendGroup, SOLTAZO.Management.Command.CmdLine c, UnitSystems units, SOLTAZO.CommonModels.TreeSpeciesList species)
            : base(amendGroup, c, units, species) { }

        protected override double MetricConversionFactor
        {
            get { return UnitConversions.inch_To_cm; }
        }




        public override void Apply(SOLTAZO.CommonModels.ITree tree)
        {
            double value;

            // A parsed function receives the tree and its current increment; without one, the
            // operator form is used.
            if (this.IsFunction) value = this.ValueFunction(tree, tree.DBHIncrement);
            else value = GetAmendedValue(tree.DBHIncrement);

            // Clamping happens before blending, so with BlendRatio 1 the clamped value is stored
            // as it is.
            if (value < 0)
            {
                Dispatch.Warning("Amend DBHI", WarningLevel.High, 1, "Amending '{0}' DBHI resulted in a negative increment of '{1:0.####}' (cm/yr). DBHI set to 0.", tree.Species, value);
                value = 0;
            }
            else if (value > tree.Species.MaxDBHIncrement)
            {
                Dispatch.Warning("Amend DBHI", WarningLevel.High, 1, "Amending '{0}' DBHI resulted in an increment of '{1:0.###}' (cm/yr), which is > maximum '{2:0.###}' (cm/yr) defined by the variant model. DBHI set to maximum.",
                    tree.Species, value, tree.Species.MaxDBHIncrement);
                value = tree.Species.MaxDBHIncrement;
            }
            // Blends old and new values. DBHI 0.4, amended 0.6 and ratio 0.5 give 0.4·0.5 +
            // 0.6·0.5 = 0.5; a ratio of 1 stores the amended value outright.
            tree.DBHIncrement = (tree.DBHIncrement * (1 - this.AmendGroup.BlendRatio)) + (value * this.AmendGroup.BlendRatio);
        }
    }

    /// <summary>
    /// Not sealed: AmendmentHT and AmendmentHTK derive from it and inherit its feet-to-metres
    /// factor without overriding it.
    /// </summary>
    class AmendmentHTI : AmendStatement
    {

        public AmendmentHTI(AmendStatementGroup amendGroup, SOLTAZO.Management.Command.CmdLine c, UnitSystems units, SOLTAZO.CommonModels.TreeSpeciesList species)
            : base(amendGroup, c, units, species) { }

        protected override double MetricConversionFactor { get { return UnitConversions.ft_To_m; } }

        public override void Apply(SOLTAZO.CommonModels.ITree tree)
        {
            double value;
            if (this.IsFunction) value = this.ValueFunction(tree, tree.HeightIncrement);
            else value = GetAmendedValue(tree.HeightIncrement);

            // A negative height increment is set to zero with a warning.
            if (value < 0)
            {
                Dispatch.Warning("Amend HTI", WarningLevel.High, 1, "Amending '{0}' HTI resulted in a negative increment of '{1:0.####}' (m/yr). HTI set to zero.", tree.Species, value);

                value = 0;
            }
            else if (value > tree.Species.MaxHeightIncrement)
            {
                Dispatch.Warning("Amend HTI", WarningLevel.High, 1, "Amending '{0}' HTI resulted in an increment of '{1:0.###}' (m/yr), which is > maximum '{2:0.###}' (m/yr) defined by the variant model. HTI set to maximum.",
                    tree.Species, value, tree.Species.MaxHeightIncrement);
                value = tree.Species.MaxHeightIncrement;
            }

            tree.HeightIncrement = (tree.HeightIncrement * (1 - this.AmendGroup.BlendRatio)) + (value * this.AmendGroup.BlendRatio);
        }

      
    }

    sealed class AmendmentHT:AmendmentHTI
    {
        public AmendmentHT(AmendStatementGroup amendGroup, SOLTAZO.Management.Command.CmdLine c, UnitSystems units, SOLTAZO.CommonModels.TreeSpeciesList species)
            : base(amendGroup, c, units , species) { }

        /// <summary>
        /// Apply always throws. The class's work is in AmendHeightPrediction, which returns a value
        /// instead of changing the tree.
        /// </summary>
        public override void Apply(SOLTAZO.CommonModels.ITree tree)
        {
            throw new NotImplementedException("Tree height cannot be altered directly.");
        }

        #region IHeightAmendment Members

        /// <summary>
        /// Adjusts a prediction supplied by the caller and returns it. The tree is used only for
        /// its species maximum and the model's breast height.
        /// </summary>
        public double AmendHeightPrediction(SOLTAZO.CommonModels.ITree tree, double prediction)
        {
            double value;

            if (this.IsFunction) value = this.ValueFunction(tree, prediction);
            else value = GetAmendedValue(prediction);

            // The floor is breast height, not zero: a predicted 1.0 m with a breast height of 1.3
            // m is raised to 1.3 m before blending.
            if (value < tree.Stand.Model.BreastHeight)
            {
                Dispatch.Warning("Amend HT", WarningLevel.High, 1, "Amending '{0}' HT prediction resulted in a HT of '{1:0.##}' (m). HT set to breast height.", tree.Species, value);
                value = tree.Stand.Model.BreastHeight;
            }
            else if (value > tree.Species.MaxHeight)
            {
                Dispatch.Warning("Amend HT", WarningLevel.High, 1, "Amending '{0}' HT prediction resulted in a HT of '{1:0.##}' (m), which is > maximum '{2:0.###}' (m) defined by the variant model. HT set to maximum.",
                    tree.Species, value, tree.Species.MaxHeight);
                value = tree.Species.MaxHeight;
            }
            // Returns the blend. A prediction of 20 m, an amended 24 m and a ratio of 0.25 give 21
            // m.
            return (prediction * (1 - this.AmendGroup.BlendRatio)) + (value * this.AmendGroup.BlendRatio);
        }


        #endregion
    }

    sealed class AmendmentHTK : AmendmentHTI
    {

        public AmendmentHTK(AmendStatementGroup amendGroup, SOLTAZO.Management.Command.CmdLine c, UnitSystems units, SOLTAZO.CommonModels.TreeSpeciesList species)
            : base(amendGroup, c, units, species) { }

        /// <summary>
        /// Top kill can only lower a tree. A target at or below the current height is scheduled; a
        /// taller target throws a CmdException.
        /// </summary>
        public override void Apply(SOLTAZO.CommonModels.ITree tree)
        {
            double value = 0;
            if (this.IsFunction)
            {
                value = this.ValueFunction(tree, tree.Height);
            }
            else
            {
                value = GetAmendedValue(tree.Height);
            }

            // A target equal to the current height still schedules a top kill.
            if (value <= tree.Height)
                tree.ScheduleTopKill(value);
            else throw new SOLTAZO.Management.Command.CmdException("Cannot increase tree height directly. Amend height increment (HTI) instead.", Command);
        }
    }

    sealed class AmendmentMR : AmendStatement
    {
        public AmendmentMR(AmendStatementGroup amendGroup, SOLTAZO.Management.Command.CmdLine c, UnitSystems units,
            SOLTAZO.CommonModels.TreeSpeciesList species) : base(amendGroup, c, units, species) { }

        protected override double MetricConversionFactor
        {
            get { return 1; }
        }

        public override void Apply(SOLTAZO.CommonModels.ITree tree)
        {
            double value = 0;
            if (this.IsFunction) value = this.ValueFunction(tree, tree.MortalityRate);
            else value = GetAmendedValue(tree.MortalityRate);

            // Mortality is a rate, so the result is clamped to 0–1 without a warning. For example,
            // multiplying 0.8 by 1.5 gives 1.2, which is cut to 1.
            if (value < 0) value = 0;
            else if (value > 1) value = 1;
        
            tree.MortalityRate = (tree.MortalityRate * (1 - this.AmendGroup.BlendRatio)) + (value * this.AmendGroup.BlendRatio);
        }
    }
}
