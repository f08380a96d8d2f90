using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLTAZO.CommonModels.Stocking
{
    /// <summary>
    /// Defines a custom loblolly pine self-thinning line used in the Forest Vegetation Simulator (FVS).
    /// </summary>
    /// <remarks>
    /// Calculates Reineke's Stand Density Index.
    /// <para>Allows tree mortality adjustment based on a constraint of maximum
    /// Refainke's SDI.</para>
    /// <para>Calculates loblolly pine stocking and stocking classes based on selected SDI method.</para>
    /// <para>Tree mortality can be adjusted using a brute stochastic method or user
    /// specified probabilities for tree death.</para>
    /// <para>FVS stocking classes and sizes are determined using both the sapling model of FVS
    /// and an SDI based model. The standard FVS stocking classes are determined by cuttting lines
    /// that separate regions of the graph of
    /// mean diameter of trees (x axis) versus the number of trees per hectare (y axis). In the
    /// formulation of FVS stocking classes here, <see cref="GetSDI(IEnumerable{ITree},
    /// CycleStage)"/> can be used to determine SDI based on the datum used in the original model
    /// which is 10 cm for the QMD. Thus <see cref="MaxSDI"/> represents the level of 100% stocking
    /// in the FVS stocking classification system. The sapling version of FVS aims to assign
    /// separate stocking classes to stands when drawing from 0-12.7 cm diameter trees, 12.7 cm -
    /// and 22.86 cm diameter trees for gymnosperms and 27.94 cm diameter for all other trees.</para>
    /// <para><see cref="GetStockingSizeClass(IEnumerable{ITree}, CycleStage)"/> method partitions tree
    /// records and assigns stocking classes on the basis of stocking relative to each size class, that
    /// is all trees within each size class are used to determine a relative density under the sapling
    /// model of FVS. See FVS source code for details, where size classes are determined by the
    /// original FVS sapling model stocking salgorithim.</para>
    /// <para>The variable density management diagram is formulated with stocking lines at the 20% and
    /// 35% levels of SDI for thinned and suppressed stands, 55% and 85% SDI for free growing managed
    /// stands, where the crowns have a substantial degree of overlap. The manual sinside back cover
    /// displays a variable density management diagram (VDMD) using Lines 0.02, 0.20, 0.35 and 0.55
    /// (Dolph 1992). The 55% SDI level represents the onset of competition mortality and the 85%
    /// level corresponds to maximum stocking.
    /// </para>
    /// </remarks>
    internal class SelfThinLine
    {
        #region Fields.

        /// <summary>
        /// -1.605 is Reineke's exponent. The line is log10(stems/ha) = slope * log10(QMD) +
        /// intercept.
        /// </summary>
        private double slope = -1.605;
        /// <summary>
        /// intercept and maxSDI stay NaN until a public constructor derives them.
        /// </summary>
        private double intercept = double.NaN;
        private double baseQMD = 10.0;
        private double maxSDI = double.NaN;
        /// <summary>
        /// The A to D defaults fall in descending order, which GetStockingClass relies on.
        /// </summary>
        private double aLine = 0.85;
        private double bLine = 0.6;
        private double cLine = 0.35;
        private double dLine = 0.25;
        /// <summary>
        /// This tolerance is in stems per ha for the Reineke method and in SDI units for the
        /// summation method.
        /// </summary>
        private double stockingPrecision = 1.0; // stems per ha.

        #endregion Fields.

        #region Constructors.

        private SelfThinLine()
        {
            // Every public constructor chains here, so these defaults hold before any line
            // parameters are set.
            IsActive = true;
            Algorithim = SelfThinAlgorithim.BinarySearch;
        }

        /// <summary>
        /// Generates a custom self-thinning line in units of trees per hectare given a defined SDI.
        /// The custom self-thinning line is defined by the equation SDI = (trees per ha)(10 cm/DBH)
        /// ^ -<see cref="Slope"/>.
        /// </summary>
        /// <param name="maxSDI">The upper most limit for allowable stocking.</param>
        /// <exception cref="ModelException">Thrown when the max SDI argument is invalid.
        /// </exception>
        public SelfThinLine(double maxSDI) : this()
        {
            // The setter rejects values <= 0 and already derives the intercept, so the next line
            // only repeats that step. With maxSDI 1000 and a base of 10, the intercept is 3 +
            // 1.605 = 4.605.
            MaxSDI = maxSDI;
            Intercept = FindIntercept(Slope, BaseQMD, MaxSDI);
        }

        /// <summary>
        /// Generates a custom self-thinning line in units of trees per hectare given a defined SDI.
        /// The custom self-thinning line is defined by the equation SDI = (trees per ha)(10 cm/DBH)
        /// ^ -<see cref="Slope"/>.
        /// </summary>
        /// <param name="maxSDI">The upper most limit for allowable stocking.</param>
        /// <param name="baseQMD">The datum for the SDI calculations.</param>
        /// <exception cref="ModelException">Thrown when the max SDI or base QMD arguments are invalid.
        /// </exception>
        public SelfThinLine(double maxSDI, double baseQMD) : this()
        {
            // The fields are set directly so that baseQMD is in place before the intercept is
            // found. The only checks are the ones in FindIntercept: density <= 0 throws and a
            // negative base throws.
            this.maxSDI = maxSDI;
            this.baseQMD = baseQMD;
            Intercept = FindIntercept(Slope, BaseQMD, MaxSDI);
        }

        /// <summary>
        /// Generates a custom self-thinning line in units of trees per hectare given the slope,
        /// intercept of the custom self thining line in log10 SDI / log 10(10 cm/DBH) units.
        /// </summary>
        /// <param name="slope">Normally this slope is negative or 0.</param>
        /// <param name="intercept">The intercept of the self thinning line in log-10 SDI units.
        /// </param>
        /// <param name="baseQMD">The datum for the SDI calculations.</param>
        /// <exception cref="ModelException">
        /// Thrown when argument for <paramref name="baseQMD"/> is &lt; 0.
        /// </exception>
        public SelfThinLine(double slope, double intercept, double baseQMD) : this()
        {
            this.slope = slope;
            this.intercept = intercept;
            this.baseQMD = baseQMD;
            // maxSDI is the density the given line reaches at baseQMD.
            this.maxSDI = SelfThinLine.FindDensity(this.slope, this.intercept, this.baseQMD);
        }

        /// <summary>
        /// Generates a custom self-thinning line in units of trees per hectare given the quadratric
        /// mean diameter and tree density of two points on the custom self-thinning line.
        /// </summary>
        /// <param name="qmd1">Quadratric mean diameter of fixed point 1.</param>
        /// <param name="density1">Tree density of fixed point 1.</param>
        /// <param name="qmd2">Quadratric mean diameter of fixed point 2.</param>
        /// <param name="density2">Tree density of fixed point 2.</param>
        /// <exception cref="ModelException">Thrown when <paramref name="qmd1"/> is &lt; 0 or
        /// <paramref name="density1"/> is &lt;= 0.
        /// </exception>
        internal SelfThinLine(double qmd1, double density1, double qmd2, double density2) : this()
        {
            // The slope comes from both points and the intercept from point 1. maxSDI then uses
            // the default base of 10.
            this.slope = SelfThinLine.FindSlope(qmd1, density1, qmd2, density2);
            this.intercept = FindIntercept(this.slope, qmd1, density1);
            this.maxSDI = FindDensity(this.slope, this.intercept, this.baseQMD);
        }

        /// <summary>
        /// Generates a custom self-thinning line in units of trees per hectare given the quadratric
        /// mean diameter and tree density of two points on the custom self-thinning line.
        /// </summary>
        /// <param name="qmd1">Quadratric mean diameter of fixed point 1.</param>
        /// <param name="density1">Tree density of fixed point 1.</param>
        /// <param name="qmd2">Quadratric mean diameter of fixed point 2.</param>
        /// <param name="density2">Tree density of fixed point 2.</param>
        /// <param name="baseQMD">The datum for the SDI calculations.</param>
        /// <exception cref="ModelException">Thrown when <paramref name="qmd1"/> is &lt; 0 or
        /// <paramref name="density1"/> is &lt;= 0.
        /// </exception>
        internal SelfThinLine(double qmd1, double density1, double qmd2, double density2,
                          double baseQMD) : this()
        {
            // baseQMD is set first so that maxSDI is read at the caller's datum.
            this.baseQMD = baseQMD;
            this.slope = SelfThinLine.FindSlope(qmd1, density1, qmd2, density2);
            this.intercept = FindIntercept(this.slope, qmd1, density1);
            this.maxSDI = FindDensity(this.slope, this.intercept, this.baseQMD);
        }

        #endregion Constructors.

        #region Properties.

        /// <summary>
        /// Get or sets the slope of the custom self thinning line. This is the slope in log10
        /// density versus log 10 quadratic mean diameter.
        /// </summary>
        /// <value>A double.</value>
        /// <remarks>Update the Slope property will change <see cref="MaxSDI"/>. This may create
        /// constraint inconsistency between the Stand's DensityLimit property and its SelfThinning
        /// propety.</remarks>
        public double Slope
        {
            get
            {
                return slope;
            }
            set
            {
                slope = value;
                // Changing the slope keeps the intercept and moves maxSDI, so the line pivots
                // about QMD 1 rather than about baseQMD.
                maxSDI = FindDensity(slope, intercept, baseQMD);
            }
        }

        /// <summary>
        /// Gets or sets the intercept of the custom self thinning line. This is the intercept in
        /// log density versus log quadratic mean diameter.
        /// </summary>
        /// <value>A double.</value>
        /// <remarks>Updating the Intercept property will change <see cref="MaxSDI"/>. This may
        /// create constraint inconsistency between the Stand's DensityLimit property and its
        /// SelfThinning property.</remarks>
        public double Intercept
        {
            get
            {
                return intercept;
            }
            set
            {
                intercept = value;
                // Changing the intercept shifts the whole line and rescales maxSDI to match.
                maxSDI = FindDensity(slope, intercept, baseQMD);
            }
        }

        /// <summary>
        /// Gets or sets the datum for the tree population on which self thinning is applied.
        /// </summary>
        /// <exception cref="ModelException">Thrown when the property is set &lt;= 0.</exception>
        /// <value>A double.</value>
        /// <remarks>Be default this property is set to 10 cm or 4 inches.</remarks>
        public double BaseQMD
        {
            get
            {
                return baseQMD;
            }

            set
            {
                // A datum <= 0 is rejected before the field changes. maxSDI is then re-read at the
                // new datum.
                if (value <= 0)
                {
                    throw new ModelException("Base QMD for self thin line cannot be set <=0.");
                }

                baseQMD = value;
                maxSDI = FindDensity(slope, intercept, baseQMD);
            }
        }

        /// <summary>
        /// Gets or sets a amximum allowable stocking of the stand in SDI units.
        /// </summary>
        /// <exception cref="ModelException">Thrown when the property is set &lt;= 0.</exception>
        /// <value>A double greater than 0 that defines a self thinning line Density.</value>
        /// <remarks>
        /// <para>Setting this property will automatically apdate the Self thinning intercept in
        /// the <see cref="Intercept"/> property.</para></remarks>
        public double MaxSDI
        {
            get
            {
                return maxSDI;
            }

            set
            {
                if (value <= 0)
                {
                    throw new ModelException("Max SDI value cannot be <= 0.");
                }

                maxSDI = value;
                // The Intercept setter computes maxSDI again from the new intercept. That round
                // trip returns the value set, apart from rounding.
                Intercept = FindIntercept(slope, baseQMD, MaxSDI);
            }
        }

        #endregion Properties.

        #region SDI stocking class system setting properties.

        /// <summary>
        /// Gets or sets the decimal (number between 0 - 1.0) relative stocking mimimum of stand A
        /// line.
        /// </summary>
        /// <value>A number between 0.0 - 1.0 ( 0% - 100%
        /// stocking).</value>
        /// <exception cref="SOLTAZO.CommonModels.ModelException">
        /// Thrown when the value to set is less than 0 or greater than 100.
        /// </exception>
        /// <remarks>Default value for the "A" line is 0.85 (85% stocking)</remarks>
        public double DMD_LineA
        {
            get
            {
                return aLine;
            }

            set
            {
                // Stored as a fraction; see ValidateRelativeDensity.
                aLine = ValidateRelativeDensity(value);
            }
        }

        /// <summary>
        /// Gets or sets the decimal (number between 0 - 1.0) relative stocking mimimum of stand B
        /// line.
        /// </summary>
        /// <value>A number between 0.0 - 1.0 ( 0% -1.0 stocking).</value>
        /// <exception cref="SOLTAZO.CommonModels.ModelException">
        /// Thrown when the value to set is less than 0 or greater than 100.
        /// </exception>
        /// <remarks>Default value for the "B" line is 0.6 (60% stocking)</remarks>
        public double DMD_LineB
        {
            get
            {
                return bLine;
            }

            set
            {
                bLine = ValidateRelativeDensity(value);
            }
        }

        /// <summary>
        /// Gets or sets the decimal (number between 0 - 1.0) relative stocking mimimum of stand C
        /// line.
        /// </summary>
        /// <value>A number between 0.0 - 1.0 ( 0% -1.0 stocking).</value>
        /// <exception cref="SOLTAZO.CommonModels.ModelException">
        /// Thrown when the value to set is less than 0 or greater than 100.
        /// </exception>
        /// <remarks>Default value for the "C" line is 0.35 (35% stocking)</remarks>
        public double DMD_LineC
        {
            get
            {
                return cLine;
            }

            set
            {
                cLine = ValidateRelativeDensity(value);
            }
        }

        /// <summary>
        /// Gets or sets the decimal (number between 0 - 1.0) relative stocking mimimum of stand D
        /// line.
        /// </summary>
        /// <value>A number between 0.0 - 1.0 ( 0% -1.0 stocking).</value>
        /// <exception cref="SOLTAZO.CommonModels.ModelException">
        /// Thrown when the value to set is less than 0 or greater than 100.
        /// </exception>
        /// <remarks>Default value for the "D" line is 0.25 (25% stocking)</remarks>
        public double DMD_LineD
        {
            get
            {
                return dLine;
            }

            set
            {
                dLine = ValidateRelativeDensity(value);
            }
        }

        /// <summary>
        /// Valid input runs from 0 to 100. Values above 1 are read as percentages, so 85 becomes
        /// 0.85. Values up to and including 1 are kept as fractions, so 1 means 100% and 0.5 means
        /// 50%.
        /// </summary>
        private static double ValidateRelativeDensity(double value)
        {
            if (value < 0 || value > 100)
            {
                throw new ModelException("Relative density '{0}' must be set between 0 and 100%.",
                                         value);
            }
            else
            {
                if (value > 1)
                {
                    return value / 100;
                }
                else
                {
                    return value;
                }
            }
        }

        #endregion SDI stocking class system setting properties.

        #region Configuration properties.

        /// <summary>
        /// Gets or sets a value that determines whether the constraints to use (i.e., whether
        /// constraints are enforced during stand projection).
        /// </summary>
        /// <value>A boolean where true denotes the self thinning constraint is active and false
        /// denotes that it is inactive.</value>
        public bool IsActive
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the self thinning index calculation method.
        /// </summary>
        /// <value>The SDI calculation method.</value>
        public SDIMethod IndexMethod
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value that represents the minimum dbh in cm of trees to use to calculate
        /// relative density.
        /// </summary>
        /// <value>Minimum dbh in cm.</value>
        public double MinDBH
        {
            // Defaults to 0, so every tree counts until a cutoff is set.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the smallest amount of stocking change allowed. This is a protective clause
        /// to guard against an infinte loop when a self-thinning method is implemented.
        /// </summary>
        /// <value>A double m^-2 of area.</value>
        /// <exception cref="ModelException">Thrown when the assigned value is &lt; 0.1.</exception>
        public double StockingPrecision
        {
            get
            {
                return stockingPrecision;
            }

            set
            {
                // The 0.1 floor bounds how narrow the binary-search bracket can get and how small
                // each stochastic kill step can be.
                if (value < 0.1)
                {
                    throw new ModelException("Self thin line stocking precision property cannot be set < 0.1. This constraint has been enforced by design to avoid infnite loops when implementing self thin methods.");
                }

                stockingPrecision = value;
            }
        }

        #endregion Configuration properties.

        /// <summary>
        /// A property that determines the self thinning algorithim used.
        /// </summary>
        internal SelfThinAlgorithim Algorithim
        {
            get;
            set;
        }

        #region Methods.

        #region SDI and stocking calculations.

        /// <summary>
        /// Calculates Stand Density Index (SDI) given <paramref name="qmd"/> and <paramref
        /// name="density"/>. Depending on the choice of SDI, loblolly SDI can be scaled to
        /// different units of measure. Use IndexMethod properties to adjust this. If
        /// IndexMethod set to SDIMethod.Summation, SDI values will be sclaed to SDI per dbh class
        /// when implemented using the standard FVS stand class generator.</summary>
        /// <param name="qmd">Quadratic mean diameter of all trees in the stand in units of cm.
        /// </param>
        /// <param name="density">Density of all trees in the stand in units of trees ha^-1.</param>
        /// <returns>SDI based on the loblolly pine SDI method calculated using the Reineke's
        /// SDI.</returns>
        /// <remarks>This function computes SDI irrespective of the value of governed by the Active
        /// property. Loblolly SDI calculations always use Reineke's SDI everywhere but, when
        /// implementing SDI to define SDI stocking classes based on summation SDI. Stocking classes
        /// are based on SDI per dbh class where basal area and trees are assigned to 5.08 cm dbh
        /// classes.</remarks>
        public virtual double GetSDI(double qmd, double density)
        {
            // A zero QMD gives zero SDI directly, so a positive slope never produces infinity
            // here.
            if (qmd == 0)
            {
                return 0.0;
            }

            // Reineke SDI is N * (QMD / base)^-slope. With 500 stems/ha, a QMD of 20 cm, a base of
            // 10 and a slope of -1.605, this is 500 * 2^1.605 ≈ 1521.
            return density * System.Math.Pow((qmd / baseQMD), -slope);
        }

        /// <summary>
        /// Calculates Stand Density Index (SDI) given an enumerable list of trees. Depending
        /// on the choice of SDI, loblolly SDI can be scaled to different units of measure. Use
        /// IndexMethod properties to adjust this. If IndexMethod set to SDIMethod.Summation,
        /// SDI values will be sclaed to SDI per dbh class when implemented using the standard
        /// FVS stand class generator.</summary>
        /// <param name="treeList">The trees to compute SDI on.</param>
        /// <param name="stage">Stage in the cycle.</param>
        /// <returns>SDI based on the preselected SDI metric for all trees in the stand.</returns>
        /// <remarks>This function computes SDI irrespective of the value of governed by the Active
        /// property.</remarks>
        public virtual double GetSDI(IEnumerable<ITree> treeList, CycleStage stage)
        {
            // Count() enumerates the sequence. An empty list gives zero SDI whatever the method.
            if (treeList.Count() == 0)
            {
                return 0.0;
            }

            if (IndexMethod == SDIMethod.Reineke)
            {
                double qmd = 0.0D;
                double density = 0.0D;
                // The Reineke method builds one stand-level QMD from the trees at or above MinDBH.
                CalculateQmdAndDensity(treeList, MinDBH, stage, out qmd, out density);

                return GetSDI(qmd, density);
            }
            else if (IndexMethod == SDIMethod.Summation)
            {
                if (stage == CycleStage.Start)
                {
                    // The summation method adds each tree's own SDI contribution. Start and
                    // AfterCut use the current DBH, while End uses the cycle-end DBH for both the
                    // cutoff and the term.
                    return treeList.Where(t => t.DBH >= MinDBH).
                                    Sum((t) => t.Stems *
                                         Math.Pow(t.DBH / BaseQMD, -Slope));
                }
                else if (stage == CycleStage.AfterCut)
                {
                    return treeList.Where(t => t.DBH >= MinDBH).
                                    Sum((t) => t.StemsAfterCut() *
                                          Math.Pow(t.DBH / BaseQMD, -Slope));
                }
                else if (stage == CycleStage.End)
                {
                    return treeList.Where(t => t.DBH_AtCycleEnd() >= MinDBH).
                                    Sum((t) => t.StemsAtCycleEnd() *
                                          Math.Pow(t.DBH_AtCycleEnd() / BaseQMD, -Slope));
                }
                else
                {
                    throw new ModelException("Unrecognized cycle time frame '{0}'.", stage);
                }
            }
            else
            {
                throw new ModelException("Unknown SDI calculation method.");
            }
        }

        /// <summary>
        /// Compute relative density, defined as the left hand side (LHS) of equation 4.1 in
        /// botosan.
        /// </summary>
        /// <param name="qmd">The quadratic mean diameter.</param>
        /// <param name="density">Density of trees.</param>
        /// <returns>A double.</returns>
        /// <remarks>This function is computed irrespective of the value <see cref="IsActive"/>
        /// property.</remarks>
        public double GetRelativeDensity(double qmd, double density)
        {
            // This is a share of MaxSDI, so 0.85 sits on the default A line.
            return GetSDI(qmd, density) / MaxSDI;
        }

        /// <summary>
        /// Compute relative density, defined as the left hand side (LHS) of equation 4.1 in
        /// botosan.
        /// </summary>
        /// <param name="treeList">The trees to compute relative density on.</param>
        /// <param name="stage">Stage in the cycle.</param>
        /// <returns>A double.</returns>
        /// <remarks>This function is computed irrespective of the value <see cref="IsActive"/>
        /// property.</remarks>
        public double GetRelativeDensity(IEnumerable<ITree> treeList, CycleStage stage)
        {
            return GetSDI(treeList, stage) / MaxSDI;
        }

        /// <summary>
        /// Calculate percentage stocking from relative stocking (revised FVS version 10/2008).
        /// </summary>
        /// <param name="relativeDensity">The relative stocking calculated as a proportion of the
        /// maximum stocking allowable - FVS methodology.</param>
        /// <returns>Stocking relative to the "A" line.</returns>
        public double GetStocking(double relativeDensity)
        {
            // Dividing by the A line expresses stocking in A-line units, so a relative density of
            // 0.68 gives 0.8.
            return relativeDensity * (1 / DMD_LineA);
        }

        /// <summary>
        /// Calculate percentage stock from SDI and QMD (revised FVS version 10/2008).
        /// </summary>
        /// <returns>Stocking relative to the "A" line.</returns>
        /// <param name="qmd">The quadratic mean diameter.</param>
        /// <param name="density">Density of trees.</param>
        public double GetStocking(double qmd, double density)
        {
            return GetStocking(GetRelativeDensity(qmd, density));
        }

        /// <summary>
        /// Calculate stand stocking class from SDI and QMD (revised FVS version 10/2008).
        /// </summary>
        /// <param name="treeList">The tree list to compute relative density on.</param>
        /// <param name="stage">Stage in the cycle.</param>
        /// <returns>FVS stocking class.</returns>
        public FvsStockingClass GetStockingClass(IEnumerable<ITree> treeList, CycleStage stage)
        {
            return GetStockingClass(GetRelativeDensity(treeList, stage));
        }

        /// <summary>
        /// Calculate stand stocking class from SDI and QMD (revised FVS version 10/2008).
        /// </summary>
        /// <param name="relativeDensity">The relative stocking calculated as a proportion of the
        /// maximum stocking allowable - FVS methodology.</param>
        /// <returns>FVS stocking class.</returns>
        public FvsStockingClass GetStockingClass(double relativeDensity)
        {
            //determine stocking class (Full, Under, or Over)
            if (relativeDensity > DMD_LineA)
            {
                // The comparisons are strict and run from A down to D, so a value equal to a line
                // falls into the class below it. The lines must stay in descending order, or some
                // classes can never be returned.
                return FvsStockingClass.Over;
            }
            else if (relativeDensity > DMD_LineB)
            {
                return FvsStockingClass.Full;
            }
            else if (relativeDensity > DMD_LineC)
            {
                return FvsStockingClass.Moderate;
            }
            else if (relativeDensity > DMD_LineD)
            {
                return FvsStockingClass.Poor;
            }
            else //we are below the D line
            {
                return FvsStockingClass.Not;
            }
        }

        /// <summary>
        /// Calculate stand stocking and size class from SDI and QMD (revised FVS version 10/2008).
        /// </summary>
        /// <param name="treeList">The tree list to compute relative density on.</param>
        /// <param name="stage">Stage in the cycle.</param>
        /// <returns>Size class assigned to the regeneration interval.</returns>
        public FvsSizeClass GetStockingSizeClass(IEnumerable<ITree> treeList, CycleStage stage)
        {
            if (IndexMethod == SDIMethod.Reineke)
            {
                return GetStockingSizeClass_Reineke(treeList, stage);
            }
            else if (IndexMethod == SDIMethod.Summation)
            {
                return GetStockingSizeClass_Summation(treeList, stage);
            }
            else
            {
                throw new ModelException("SDI calculation method unknown.");
            }
        }

        private FvsSizeClass GetStockingSizeClass_Reineke(IEnumerable<ITree> treeList,
                                                          CycleStage stage)
        {
            // An empty list is NonStocked before any class is built.
            if (treeList.Count() == 0)
            {
                return FvsSizeClass.NonStocked;
            }

            // Each size class collects its own stems and basal area, so its stocking is judged as
            // if it stood alone.
            double stemsSmallSap = 0, stemsLargeSap = 0, stemsTimber = 0;
            double baSmallSap = 0, baLargeSap = 0, baTimber = 0;
            double x = 0;
            switch (stage)
            {
                case CycleStage.Start:
                    {
                        foreach (ITree t in treeList.Where(t => t.DBH > MinDBH))
                        {
                            x = t.Stems;

                            // 12.7 cm divides small saplings from larger trees. The next break is
                            // 22.86 cm for gymnosperms and 27.94 cm for other species.
                            if (t.DBH < 12.7)
                            {
                                stemsSmallSap += x;
                                baSmallSap += t.BA * x;
                            }
                            else
                            {
                                if (t.Species.IsGymnosperm)
                                {
                                    if (t.DBH < 22.86)
                                    {
                                        stemsLargeSap += x;
                                        baLargeSap += t.BA * x;
                                    }
                                    else
                                    {
                                        stemsTimber += x;
                                        baTimber += t.BA * x;
                                    }
                                }
                                else
                                {
                                    if (t.DBH < 27.94)
                                    {
                                        stemsLargeSap += x;
                                        baLargeSap += t.BA * x;
                                    }
                                    else
                                    {
                                        stemsTimber += x;
                                        baTimber += t.BA * x;
                                    }
                                }
                            }
                        }
                    }
                    break;

                case CycleStage.AfterCut:
                    {
                        foreach (ITree t in treeList.Where(t => t.DBH > MinDBH))
                        {
                            x = t.StemsAfterCut();

                            if (t.DBH < 12.7)
                            {
                                stemsSmallSap += x;
                                baSmallSap += t.BA * x;
                            }
                            else
                            {
                                if (t.Species.IsGymnosperm)
                                {
                                    if (t.DBH < 22.86)
                                    {
                                        stemsLargeSap += x;
                                        baLargeSap += t.BA * x;
                                    }
                                    else
                                    {
                                        stemsTimber += x;
                                        baTimber += t.BA * x;
                                    }
                                }
                                else
                                {
                                    if (t.DBH < 27.94)
                                    {
                                        stemsLargeSap += x;
                                        baLargeSap += t.BA * x;
                                    }
                                    else
                                    {
                                        stemsTimber += x;
                                        baTimber += t.BA * x;
                                    }
                                }
                            }
                        }
                    }
                    break;

                case CycleStage.End:
                    {
                        double _dbh = 0;
                        foreach (ITree t in treeList)
                        {
                            // The cycle-end DBH decides both the cutoff and the class, and basal
                            // area is taken at cycle end as well.
                            _dbh = t.DBH_AtCycleEnd();
                            if (_dbh >= MinDBH)
                            {
                                x = t.StemsAtCycleEnd();

                                if (_dbh < 12.7)
                                {
                                    stemsSmallSap += x;
                                    baSmallSap += t.BA_AtCycleEnd() * x;
                                }
                                else
                                {
                                    if (t.Species.IsGymnosperm)
                                    {
                                        if (_dbh < 22.86)
                                        {
                                            stemsLargeSap += x;
                                            baLargeSap += t.BA_AtCycleEnd() * x;
                                        }
                                        else
                                        {
                                            stemsTimber += x;
                                            baTimber += t.BA_AtCycleEnd() * x;
                                        }
                                    }
                                    else
                                    {
                                        if (_dbh < 27.94)
                                        {
                                            stemsLargeSap += x;
                                            baLargeSap += t.BA_AtCycleEnd() * x;
                                        }
                                        else
                                        {
                                            stemsTimber += x;
                                            baTimber += t.BA_AtCycleEnd() * x;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
            }

            //intialize the values we are computing
            double qmdTimber = 0;
            double qmdLargeSap = 0;
            double qmdSmallSap = 0;
            double stkTimber = 0;
            double stkLargeSap = 0;
            double stkSmallSap = 0;

            //compute QMD for timber if there are any individuals there
            if (stemsTimber > 0)
            {
                // With basal area in m² for DBH in cm, one stem has 0.00007854 * DBH². QMD is
                // therefore sqrt(BA / (0.00007854 * N)); two 20 cm stems give 0.0628 m² and a QMD
                // of 20.
                qmdTimber = Math.Sqrt(baTimber / (0.00007854 * stemsTimber));
                // A class's stocking is its Reineke SDI over MaxSDI in A-line units, using only
                // that class's stems.
                stkTimber = GetStocking(qmdTimber, stemsTimber);
            }

            //compute QMD for large sapling if there are any trees there
            if (stemsLargeSap > 0)
            {
                qmdLargeSap = Math.Sqrt(baLargeSap / (0.00007854 * stemsLargeSap));
                stkLargeSap = GetStocking(qmdLargeSap, stemsLargeSap);
            }

            //compute QMD for small sap if there are any
            if (stemsSmallSap > 0)
            {
                qmdSmallSap = Math.Sqrt(baSmallSap / (0.00007854 * stemsSmallSap));
                stkSmallSap = GetStocking(qmdSmallSap, stemsSmallSap);
            }

            //check for NonStocked
            if ((stkTimber + stkLargeSap + stkSmallSap) < 0.1)
            {
                // Less than 0.1 A-line stocking across all three classes counts as NonStocked.
                return FvsSizeClass.NonStocked;
            }
            //check for Sapling
            if (stkSmallSap > 0.5)
            {
                // Small saplings above half the A line decide the class before pole or timber is
                // considered.
                return FvsSizeClass.Sapling;
            }
            //check for pole versus timber; notice if there are no small sap or timber individiduals
            //then the largest sap for a given species in the region is set to Pole/Timbe//
            if (stkLargeSap > stkTimber)
            {
                // Ties go to Timber, including the case where both large saplings and timber are
                // zero.
                return FvsSizeClass.Pole;
            }
            else
            {
                return FvsSizeClass.Timber;
            }
        }

        private FvsSizeClass GetStockingSizeClass_Summation(IEnumerable<ITree> treeList,
                                                           CycleStage stage)
        {
            if (treeList.Count() == 0)
            {
                return FvsSizeClass.NonStocked;
            }

            // The summation method adds per-tree SDI in each class instead of building class QMDs.
            double sdiSmallSap = 0, sdiLargeSap = 0, sdiTimber = 0;
            double numStems = 0;
            double dbh = 0;
            // Every stage applies the cutoff to the starting DBH here, while the class break uses
            // the stage's DBH.
            foreach (ITree t in treeList.Where((t) => t.DBH > MinDBH))
            {
                switch (stage)
                {
                    case CycleStage.Start:
                        numStems = t.Stems;
                        dbh = t.DBH;
                        break;
                    case CycleStage.AfterCut:
                        numStems = t.StemsAfterCut();
                        dbh = t.DBH;
                        break;
                    case CycleStage.End:
                        numStems = t.StemsAtCycleEnd();
                        dbh = t.DBH_AtCycleEnd();
                        break;
                    default:
                        throw new ModelException("Unknown stage.");
                }

                if (dbh < 12.7)
                {
                    sdiSmallSap += (numStems) * (Math.Pow((dbh / baseQMD), -slope));
                }
                else
                {
                    if (t.Species.IsGymnosperm)
                    {
                        if (dbh < 22.86)
                        {
                            sdiLargeSap += (numStems) * (Math.Pow((dbh / baseQMD), -slope));
                        }
                        else
                        {
                            sdiTimber += (numStems) * (Math.Pow((dbh / baseQMD), -slope));
                        }
                    }
                    else
                    {
                        if (dbh < 27.94)
                        {
                            sdiLargeSap += (numStems) * (Math.Pow((dbh / baseQMD), -slope));
                        }
                        else
                        {
                            sdiTimber += (numStems) * (Math.Pow((dbh / baseQMD), -slope));
                        }
                    }
                }
            }

            //intialize the values we are computing
            double stkTimber = 0;
            double stkLargeSap = 0;
            double stkSmallSap = 0;

            //compute stocking if there are any individuals there
            if (sdiTimber > 0)
            {
                // The class SDI over maxSDI gives relative density, which GetStocking scales to
                // the A line.
                stkTimber = GetStocking(sdiTimber / maxSDI);
            }

            //compute stocking for large sap if there are any trees there
            if (sdiLargeSap > 0)
            {
                stkLargeSap = GetStocking(sdiLargeSap / maxSDI);
            }

            //compute stocking for small sap if there are any
            if (sdiSmallSap > 0)
            {
                stkSmallSap = GetStocking(sdiSmallSap / maxSDI);
            }

            //check for NonStocked
            if ((stkTimber + stkLargeSap + stkSmallSap) < 0.1)
            {
                return FvsSizeClass.NonStocked;
            }

            //check for Sapling
            if (stkSmallSap > 0.5)
            {
                return FvsSizeClass.Sapling;
            }

            //check for pole versus timber; notice if there are no small sap or timber individiduals
            //then the largest sap for a given species in the region is set to Pole/Timbe//
            if (stkLargeSap > stkTimber)
            {
                return FvsSizeClass.Pole;
            }
            else
            {
                return FvsSizeClass.Timber;
            }
        }

        private static void CalculateQmdAndDensity(IEnumerable<ITree> treeList, double minDBH,
                                                   CycleStage stage, out double qmd,
                                                   out double density)
        {
            // Both outputs start at zero, so no qualifying trees gives QMD 0 and density 0. GetSDI
            // turns that into zero SDI.
            qmd = 0.0D;
            density = 0.0D;

            double treeBA = 0.0D;
            double numTrees = 0.0D;

            if (stage == CycleStage.Start)
            {
                foreach (ITree t in treeList)
                {
                    if (t.DBH >= minDBH)
                    {
                        treeBA += t.BA * t.Stems;
                        density = density + t.Stems;
                    }
                }
            }
            else if (stage == CycleStage.AfterCut)
            {
                foreach (ITree t in treeList)
                {
                    if (t.DBH >= minDBH)
                    {
                        numTrees = t.StemsAfterCut();
                        treeBA += t.BA * numTrees;
                        density = density + numTrees;
                    }
                }
            }
            else if (stage == CycleStage.End)
            {
                foreach (ITree t in treeList)
                {
                    if (t.DBH_AtCycleEnd() >= minDBH)
                    {
                        numTrees = t.StemsAtCycleEnd();
                        treeBA += t.BA_AtCycleEnd() * numTrees;
                        density = density + numTrees;
                    }
                }
            }
            else
            {
                throw new ModelException("Unrecognized cycle time frame '{0}'.", stage);
            }

            // The guard keeps a 0/0 out of the square root when no tree qualifies.
            if (density > 0)
            {
                qmd = Math.Sqrt(treeBA / (0.00007854D * density));
            }
        }

        #endregion SDI and stocking calculations.

        #region Self Thinning calculations.

        /// <summary>
        /// Marks trees for death once the cumulative stocking of the trees exceeds full stocking.
        /// </summary>
        /// <param name="treeList">Trees that are being considered for death.</param>
        public void SelfThin(IEnumerable<ITree> treeList)
        {
            // densityIndex is cumulative stocking in A-line units, so 1 is a full A line.
            double densityIndex = 0;
            //update dnesity index to be in ha.
            foreach (ITree t in treeList)
            {
                // Every tree adds to the sum regardless of MinDBH, and the list order decides
                // which trees fall past the limit.
                densityIndex += GetStockingFactor(t) * t.StemsAtCycleEnd();
                if (densityIndex > 1)
                {
                    // Once the running sum passes 1, this tree and every later one get a mortality
                    // rate of 1.
                    t.MortalityRate = 1;
                }
            }
        }

        /// <summary>
        /// Calculates tree stocking for an individual tree.
        /// </summary>
        /// <param name="tree">An <see cref="ITree"/> object.</param>
        /// <returns>The stocking for an
        /// individual tree at at the end of a growth cycle relative to FVS stocking guidelines.
        /// </returns>
        /// <remarks>Returns estimated depletion when using the summation SDI definition. The
        /// depletion is calculated as : <code>treeSDI / maxSDI * ( 1 / DMD_LineA)</code></remarks>
        protected virtual double GetStockingFactor(ITree tree)
        {
            // This is one stem's share of the A line. A 20 cm stem with a base of 10, maxSDI 1000
            // and an A line of 0.85 gives 2^1.605 / 1000 / 0.85 ≈ 0.00358, so about 280 such stems
            // fill the line.
            return (Math.Pow((tree.DBH_AtCycleEnd() / baseQMD), -slope) / maxSDI) * (1 / aLine);
        }

        /// <summary>
        /// Adjusts mortality when self thinning Loblolly SDI.
        /// </summary>
        /// <param name="treeList">The tree list.</param>
        /// <param name="mortalityAmounts">Mortality amounts alculated to achieve a target.</param>
        /// <returns>The amount of mortality adjusted for.</returns>
        public double GetMortality(IEnumerable<ITree> treeList, out double[] mortalityAmounts)
        {
            //compute a target mortality value
            double target = DifferenceFromMaxStocking(treeList, CycleStage.End);

            //determin if the stand is overstocked(we need mortality)
            if (target <= 0)
            {
                //return no mortality
                mortalityAmounts = new double[treeList.Count()];
                // No excess means no mortality. The amounts array is all zeros and sized to the
                // tree count.
                return 0.0;
            }

            //convert the tree list into a (dbh, stemsToLive) list, i.e a DbhStemPair list
            DbhStemsPair[] dbhStemsPairs = (from t in treeList
                                            select new DbhStemsPair(t.DBH_AtCycleEnd(),
                                                                    t.StemsAtCycleEnd())).ToArray();

            //Weight probabilities
            double[] probs = WeightProbabilities(dbhStemsPairs, GetProbabilities(treeList));

            //do we need to calculate thin frequencies using a binary search algorithim?
            if (Algorithim == SelfThinAlgorithim.BinarySearch)
            {
                // The excess serves as the first guess for the total stems to kill. Its units
                // depend on IndexMethod: stems for Reineke and SDI for summation.
                return GetThinFrequencies_BinarySearch(dbhStemsPairs,
                                                       target,
                                                       probs,
                                                       out mortalityAmounts);
            }
            else if (Algorithim == SelfThinAlgorithim.Stochastic)
            {
                // The stochastic method uses the weighted probabilities but not the excess,
                // because it measures stocking itself.
                return GetThinFrequencies_Stochastic(dbhStemsPairs, probs, out mortalityAmounts);
            }
            else
            {
                throw new ModelException("Unrecognized self thin algorithim '{0}'.",
                                         Algorithim.ToString());
            }
        }

        /// <summary>
        /// Weights are probability times stems and are scaled so that the largest is 1.
        /// Probabilities 0.2 and 0.5 on 100 and 20 stems give 20 and 10, and then 1 and 0.5.
        /// </summary>
        private double[] WeightProbabilities(DbhStemsPair[] treeList, double[] probs)
        {
            //weight probabilities by the probability of a tree dying
            double[] freqs = new double[probs.Length];
            double maximum = 0.0;
            for (int i = 0; i < treeList.Count(); i++)
            {
                // A NaN probability leaves that record's weight at zero.
                if (!double.IsNaN(probs[i]))
                {
                    freqs[i] = probs[i] * treeList[i].StemsToLive;
                    maximum = Math.Max(maximum, freqs[i]);
                }
            }

            //the wieghted average is zero when the max of freqs is 0; verify if this is true
            //notice if the probabilities are NaN assigned
            if (maximum <= 0)
            {
                // When no record has a positive weight, stems alone become the weights, so larger
                // records are picked more often.
                maximum = 0.0;
                for (int i = 0; i < treeList.Count(); i++)
                {
                    freqs[i] = treeList[i].StemsToLive;
                    maximum = Math.Max(maximum, freqs[i]);
                }
            }

            for (int i = 0; i < probs.Length; i++)
            {
                freqs[i] = freqs[i] / maximum;
            }

            //reutrn the wighted probablities
            return freqs;
        }

        private double[] GetProbabilities(IEnumerable<ITree> treeList)
        {
            try
            {
                // The array must line up index for index with the tree list, and a length mismatch
                // throws.
                double[] probs = GetThinFrequencies(treeList);
                if (treeList.Count() != probs.Length)
                {
                    throw new ModelException("Failed to self thin. Array of tree mortality probabilities generated must have the same numer of items '{0}' as the number of tree records '{1}' in the stand.",
                                             treeList.Count(), probs.Length);
                }

                return probs;
            }
            catch (ModelException)
            {
                // ModelExceptions pass through unchanged. Any other failure is wrapped so that
                // callers see a single exception type.
                throw;
            }
            catch (Exception ex)
            {
                throw new ModelException("Failed to self thin. An error occured while retrieving tree mortality probabilities.", ex);
            }
        }

        /// <summary>
        /// Gets tree probabilities for mortality.
        /// </summary>
        /// <param name="treeList">A tree population.</param>
        /// <returns>An array of doubles representing tree probabilities of mortality between 0 and
        /// 1.</returns>
        /// <remarks>This method can oberriden to implement a custom method to determine a thinning
        /// strategy based on probabilities of tree mortality.</remarks>
        protected virtual double[] GetThinFrequencies(IEnumerable<ITree> treeList)
        {
            // By default the current mortality rates become the weights. Overrides must return one
            // value per tree in list order.
            return treeList.Select((t) => t.MortalityRate).ToArray();
        }

        private double GetThinFrequencies_Stochastic(DbhStemsPair[] treeList, double[] relativeFreqs,
                                                     out double[] mortalityAmounts)
        {
            #region Preliminaries.

            //stochastic method does not extend to relatvie density indecies; exit
            if (IndexMethod != SDIMethod.Reineke)
            {
                // The loop below measures stocking through stand QMD, so only the Reineke method
                // is supported.
                throw new ModelException("Thin frequency determination via stocastic methods can only be used when SDI is based on Reieke's SDI measure.");
            }

            double actualMort = 0.0D;
            mortalityAmounts = new double[treeList.Length];

            // A new unseeded generator is made on each call, so results differ from call to call.
            Random rnd = new Random();
            double ba = 0;
            double qmd = 0;
            double stemsBelowMaxStocking = 0;
            double stemAfterKill = 0;

            //Calculate Average DBH and see if we are over max stocking
            for (int i = 0; i < treeList.Length; i++)
            {
                if (treeList[i].DBH >= MinDBH)
                {
                    // BAF is one stem's basal area. Only stems at or above MinDBH enter the QMD
                    // and the density.
                    ba = ba + (treeList[i].BAF * treeList[i].StemsToLive);
                    stemsBelowMaxStocking = stemsBelowMaxStocking + treeList[i].StemsToLive;
                }
            }

            //if we have no trees left in the stand, then exit
            if (stemsBelowMaxStocking == 0)
            {
                // With no qualifying stems nothing is killed, and every amount stays zero.
                return 0;
            }

            //calaulte the QMD
            qmd = Math.Sqrt(ba / (0.00007854D * stemsBelowMaxStocking));

            //Throw into a loop while before the quit condition is used.
            while (DifferenceFromMaxStocking(qmd, stemsBelowMaxStocking) > 0)
            {
                int ndx = -1;

                //stop when no tree remains that can be picked
                bool canKill = false;
                // An eligible record must exist before drawing; otherwise the draw loop below
                // could never end.
                for (int j = 0; j < treeList.Length && !canKill; j++)
                {
                    canKill = relativeFreqs[j] > 0 &&
                              treeList[j].StemsToLive - mortalityAmounts[j] > 0 &&
                              treeList[j].DBH >= MinDBH;
                }
                if (!canKill)
                {
                    break;
                }

                //don't quit until we find a tree that we can kill
                while (ndx == -1)
                {
                    //Pick a random tree with starting probabilities
                    ndx = rnd.Next(treeList.Length);
                    stemAfterKill = treeList[ndx].StemsToLive - mortalityAmounts[ndx];
                    if (relativeFreqs[ndx] < rnd.NextDouble() || stemAfterKill <= 0 ||
                        treeList[ndx].DBH < MinDBH)
                    {
                        //if we are modeling trees such that there are no trees left, then just
                        //continue and indicate to return -1
                        ndx = -1;
                    }
                }

                // Each pick kills at most StockingPrecision stems, or the record's remainder if
                // that is smaller. With the default of 1, this removes one stem per pick.
                if (stemAfterKill > StockingPrecision)
                {
                    stemAfterKill = StockingPrecision;
                }
                mortalityAmounts[ndx] = mortalityAmounts[ndx] + stemAfterKill;
                actualMort = actualMort + stemAfterKill;

                //Update Total BA and Tree/ha
                ba = ba - (treeList[ndx].BAF * stemAfterKill);
                stemsBelowMaxStocking = stemsBelowMaxStocking - stemAfterKill;

                //revise QMD
                qmd = Math.Sqrt(ba / (0.00007854D * stemsBelowMaxStocking));
            }

            #endregion Preliminaries.

            return actualMort;
        }

        private double GetThinFrequencies_BinarySearch(DbhStemsPair[] treeList, double guess,
                                                       double[] relativeFreqs,
                                                       out double[] mortlaityAmounts)
        {
            //intialize the squared error to be a not a number
            double error = double.NaN;
            // The total of StemsToLive over all records is the most that can be killed and bounds
            // the bisection.
            double upperBound = treeList.Sum((t) => t.StemsToLive);
            double lowerBound = 0.0;

            //Don't ever guess high
            if (guess > upperBound)
            {
                // A first guess above all living stems is pulled back to half of them.
                guess = upperBound / 2;
            }

            //Intialize mortality by sending in the guess
            double result = ModifyThinFrequencies(treeList, guess, relativeFreqs, out mortlaityAmounts);

            //loop while we are on this method; quit when we succeed
            while ((error = GetDifferenceFromMaxStocking(treeList, mortlaityAmounts)) != 0)
            {
                //We need to adjust the guess. Too high is negative so halve from the top
                // Too low is positive so adjust it using bisection method algorithim
                if (error > 0)
                {
                    // A positive error means the stand is still above the A line, so the guess
                    // becomes the new lower bound. With 1000 stems and a guess of 200, the next
                    // guess is 600.
                    lowerBound = guess;
                    guess = ((upperBound - lowerBound) / 2) + lowerBound;
                }
                else
                {
                    // A negative error means too many stems were killed, so the guess becomes the
                    // new upper bound.
                    upperBound = guess;
                    guess = ((upperBound - lowerBound) / 2) + lowerBound;
                }

                //Check the change in targetMort versus the precision,
                //if its too small then I'm afraid we'll be stuck in an infinte loop
                if (Math.Abs(upperBound - lowerBound) < stockingPrecision)
                {
                    // Once the bracket is narrower than stockingPrecision, the last computed split
                    // is returned. The guess just made is not tried.
                    return result;
                }

                //try adjusting the density due to self thinning
                result = ModifyThinFrequencies(treeList, guess, relativeFreqs, out mortlaityAmounts);
            }

            return result;
        }

        private double ModifyThinFrequencies(DbhStemsPair[] treeList, double targetMort,
                                             double[] idealFreqs, out double[] mortalityAmounts)
        {
            //copy the ideal frequencies of trees that should die according to input data
            //notice that ideal freqs can have values of Infinity or NaN
            double[] stagedKill = idealFreqs.ToArray();

            //reset tracking of mortality
            mortalityAmounts = new double[stagedKill.Length];

            double maximum = 0.0D;
            double currentMort = targetMort;
            double actualMort = 0.0D;

            //loop while the difference between the mortality that calcualted
            //iis more than 0.1 from the actual mortality amounts
            float epsilon = 1e-7f;
            // Each pass hands out what is still unkilled in proportion to the staged weights.
            // Records are capped at their StemsToLive, and the loop ends within 0.1 stems of the
            // target.
            while (Math.Abs(targetMort - actualMort) >= 0.1)
            {
                //calculate the amount left to be killed
                currentMort = targetMort - actualMort;

                //if the amount left to be killed is less than zero, throw an error
                // This is not possible under the implemetation of this method.
                if (currentMort < 0)
                {
                    // A total above the target stops with an exception rather than handing stems
                    // back.
                    throw new ModelException("Cannot kill < 0 trees.");
                }

                //reset the values with the targetMortalites
                actualMort = 0.0D;
                // Weights are normalized by their sum, so each pass tries to hand out exactly the
                // remainder.
                maximum = stagedKill.Sum();
                double[] mortalityFactors = new double[treeList.Length];
                for (int i = 0; i < stagedKill.Length; i++)
                {
                    //if we have no more of the ith tree to kill, we can add an infintesimal amount
                    //to the record for its mortality
                    if (stagedKill[i] <= 0)
                    {
                        // A record with no staged weight gets only epsilon. Once a record is at
                        // its cap, the Min below keeps it there.
                        mortalityFactors[i] = epsilon;
                    }
                    else
                    {
                        //calaculate the tree-level mortality factor based on tree-level target
                        //mortality amounts; this amount cannot be greater than the number of trees
                        //to live
                        mortalityFactors[i] = Math.Min(treeList[i].StemsToLive,
                                                       currentMort * (stagedKill[i] / maximum));
                    }

                    //update the total mortality amounts and its cap on the stems each tree
                    mortalityAmounts[i] = Math.Min(mortalityFactors[i] + mortalityAmounts[i],
                                                   treeList[i].StemsToLive);

                    //update the amount of kill that we can engage in based on the tree-leel
                    //mortality calculations and caps
                    if (mortalityAmounts[i] == treeList[i].StemsToLive)
                    {
                        // A record at its cap drops out of later passes.
                        stagedKill[i] = 0;
                    }
                    else
                    {
                        // The next pass shares its remainder in proportion to what each record
                        // just received.
                        stagedKill[i] = mortalityFactors[i];
                    }

                    //update the actual mortalities
                    actualMort += mortalityAmounts[i];
                }
            }

            // actualMort is re-summed from the cumulative amounts, not from this pass's
            // increments.
            return actualMort;
        }

        private double DifferenceFromMaxStocking(IEnumerable<ITree> treeList, CycleStage stage)
        {
            if (IndexMethod == SDIMethod.Reineke)
            {
                double qmd = 0;
                double density = 0;

                CalculateQmdAndDensity(treeList, MinDBH, stage, out qmd, out density);

                // For Reineke the result is stems/ha above the A line at the stand's QMD.
                return DifferenceFromMaxStocking(qmd, density);
            }
            else if (IndexMethod == SDIMethod.Summation)
            {
                double d = MaxSDI * DMD_LineA;
                double d1 = GetSDI(treeList, stage) - d;
                // For summation the result is SDI above the A line. Differences within
                // StockingPrecision are snapped to zero.
                return (Math.Abs(d1) <= StockingPrecision) ? 0.0 : d1;
            }
            else
            {
                throw new ModelException("Unknown SDI calculation method.");
            }
        }

        /// <summary>
        /// Determine how far have we gone from the VDDM.
        /// </summary>
        /// <param name="qmd">The quadratic mean diameter.</param>
        /// <param name="density">Density of trees.</param>
        /// <returns>The density above the "A" line, or 0 when within the stocking precision.</returns>
        private double DifferenceFromMaxStocking(double qmd, double density)
        {
            // The line's density at this QMD is scaled by the A line. With maxSDI 1000, a QMD of
            // 20 cm gives about 329 stems; 0.85 of that is about 279.5, so 300 stems is about 20.5
            // over.
            double d = density - (FindDensity(slope, intercept, qmd) * aLine);
            // Snapping to zero is what lets the binary search end on an exact != 0 test.
            return (Math.Abs(d) <= StockingPrecision) ? 0.0 : d;
        }

        private double GetDifferenceFromMaxStocking(DbhStemsPair[] treeList,
                                                             double[] potentialMortality)
        {
            //calculate the amount of mortality by using the self-thinning methodology
            if (IndexMethod == SDIMethod.Reineke)
            {
                return GetDifferenceFromMaxStocking_Reineke(treeList, potentialMortality);
            }
            else if (IndexMethod == SDIMethod.Summation)
            {
                return GetDifferenceFromMaxStocking_Summation(treeList, potentialMortality);
            }
            else
            {
                throw new ModelException("Unknown SDI calculation method.");
            }
        }

        private double GetDifferenceFromMaxStocking_Reineke(DbhStemsPair[] treeList,
                                                            double[] potentialMortality)
        {
            double ba = 0.0;
            double qmd = 0.0;
            double density = 0.0;
            double stems = 0.0;

            for (int i = 0; i < treeList.Length; i++)
            {
                // Stems left after the trial kill. Emptied records and those below MinDBH drop out
                // of the QMD.
                stems = treeList[i].StemsToLive - potentialMortality[i];
                if (stems > 0 && treeList[i].DBH >= MinDBH)
                {
                    ba = ba + (treeList[i].BAF * stems);
                    density = density + stems;
                }
            }

            if (density == 0)
            {
                // No stems left is reported as on the line, which ends the search.
                return 0;
            }

            qmd = Math.Sqrt(ba / (0.00007854 * density));
            return DifferenceFromMaxStocking(qmd, density);
        }

        private double GetDifferenceFromMaxStocking_Summation(DbhStemsPair[] treeList,
                                                              double[] potentialMortality)
        {
            double d = maxSDI * aLine;
            double d1 = 0.0D;
            for (int i = 0; i < treeList.Length; i++)
            {
                if (treeList[i].DBH >= MinDBH)
                {
                    // The summation term uses the cycle-end DBH held in each pair.
                    d1 += (treeList[i].StemsToLive - potentialMortality[i]) * Math.Pow(treeList[i].DBH / BaseQMD, -slope);
                }
            }
            double d2 = d1 - d;
            return (Math.Abs(d2) <= StockingPrecision) ? 0.0 : d2;
        }

        #endregion Self Thinning calculations.

        #region Static methods.

        /// <summary>
        /// Find the self thinning lines Tree/Ha or trees per Tree/ha intercept given a QMD value.
        /// </summary>
        /// <param name="slope">The slope of the self thining line in logY/logX coordinates</param>
        /// <param name="intercept">The intercept of the self thinning line.</param>
        /// <param name="qmd">The quadratic mean diameter.</param>
        /// <returns>The density at the specified quadratic mean diameter.</returns>
        /// <exception cref="ModelException">Thrown <paramref name="qmd"/> is &lt; 0.</exception>
        public static double FindDensity(double slope, double intercept, double qmd)
        {
            if (qmd < 0.0)
            {
                throw new ModelException("Self thin line: quadratic mean diameter argument must be >= 0.");
            }

            // Log10(0) is undefined, so a QMD of 0 is treated like a QMD of 1, where the density
            // is 10^intercept.
            if (qmd == 0)
            {
                return Math.Pow(10.0, intercept);
            }

            double x = Math.Log10(qmd);
            // With slope -1.605 and intercept 4.605, a QMD of 10 gives 10^3 = 1000 stems/ha.
            return Math.Pow(10.0, (slope * x) + intercept);
        }

        /// <summary>
        /// Find the self thinning lines intercept, QMD, given density or the y-ord
        /// </summary>
        /// <param name="slope">The slope of the self thining line in logY/logX coordinates</param>
        /// <param name="intercept">The intercept of the self thinning line.</param>
        /// <param name="density">The density, i.e. y-intercept in linear coordinates at QMD=1.</param>
        /// <returns>The QMD at the specified density.</returns>
        public static double FindQMD(double slope, double intercept, double density)
        {
            // Densities below 1 are raised to 1, so the logarithm never goes negative.
            if (density < 1)
            {
                density = 1;
            }
            double y = Math.Log10(density);
            // This is the inverse of FindDensity. A density of 1000 with intercept 4.605 gives (3
            // - 4.605) / -1.605 = 1, so the QMD is 10.
            return Math.Pow(10, (y - intercept) / slope);
        }

        /// <summary>
        /// Find the self thinning lines intercept using the slope, quadratic mean diameter and mean
        /// stem density.
        /// </summary>
        /// <param name="slope">The slope of the self thining line in logY/logX coordinates</param>
        /// <param name="qmd">The quadratic mean diameter.</param>
        /// <param name="density">The stem density.</param>
        /// <returns>A double</returns>
        /// <exception cref="ModelException">Thrown when <paramref name="qmd"/> is &lt; 0 or
        /// <paramref name="density"/> is &lt;= 0.</exception>
        private static double FindIntercept(double slope, double qmd, double density)
        {
            if (qmd < 0.0)
            {
                throw new ModelException("Self thin line: quadratic mean diameter argument must be >=0.");
            }
            if (density <= 0)
            {
                throw new ModelException("Self thin line: Density argument must be >0.");
            }
            if (qmd == 0)
            {
                // A QMD of 0 is treated as a QMD of 1, matching FindDensity.
                return Math.Log10(density);
            }

            double logDmDBH = Math.Log10(qmd);
            // The intercept is log10 N minus slope times log10 QMD; 1000 stems at 10 cm with slope
            // -1.605 gives 4.605.
            return Math.Log10(density) - (slope * logDmDBH);
        }

        /// <summary>
        /// Given two points (QMD, Density), computes the slope of the self-thinning line through
        /// them.
        /// </summary>
        /// <param name="qmd1">Quadratric mean diameter of point 1.</param>
        /// <param name="density1">Tree density of point 1.</param>
        /// <param name="qmd2">Quadratric mean diameter of point 2.</param>
        /// <param name="density2">Tree density of point 2.</param>
        /// <returns>Double</returns>
        private static double FindSlope(double qmd1, double density1, double qmd2, double density2)
        {
            // Non-positive inputs take log 0, as if they were 1. The points (10, 1000) and (20,
            // 328.8) give (2.517 - 3) / 0.301 ≈ -1.605.
            double logQMD1 = qmd1 <= 0 ? 0.0 : Math.Log10(qmd1);
            double logDensity1 = density1 <= 0 ? 0.0 : Math.Log10(density1);
            double logQMD2 = qmd2 <= 0 ? 0.0 : Math.Log10(qmd2);
            double logDensity2 = density2 <= 0 ? 0.0 : Math.Log10(density2);
            return (logDensity2 - logDensity1) / (logQMD2 - logQMD1);
        }

        #endregion Static methods.

        #endregion Methods.

        #region Types.

        /// <summary>
        /// Collates a DBH with a number of stems living.
        /// </summary>
        private struct DbhStemsPair
        {
            public readonly double DBH;
            public readonly double BAF;
            public readonly double StemsToLive;

            public DbhStemsPair(double dbh, double stemsToLive)
            {
                if (dbh > 0)
                {
                    this.DBH = dbh;
                    // This is one stem's basal area in m² for DBH in cm; a 20 cm stem gives about
                    // 0.031416.
                    this.BAF = 0.00007854 * dbh * dbh;
                }
                else
                {
                    // A non-positive DBH gives zero DBH and basal area, so the pair adds nothing
                    // to QMD sums and fails any positive MinDBH.
                    this.DBH = 0;
                    this.BAF = 0;
                }
                this.StemsToLive = stemsToLive;
            }
        }

        #endregion Types.
    }
}
