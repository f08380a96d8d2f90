using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLTAZO.Management.Actions
{
    /// <summary>
    /// Base for statements whose own bound sits at arguments 0 and 1. It may be followed by "in
    /// &lt;species&gt;" and/or "with &lt;property&gt; &lt;op&gt; &lt;value&gt; [and ...]"
    /// conditions.
    /// </summary>
    internal abstract class BoundedStatement : VariableBound
    {

        public BoundedStatement(SOLTAZO.Management.Command.CmdLine c, UnitSystems userUnits, SOLTAZO.CommonModels.TreeSpeciesList species, bool ratioEnabled, bool functionEnabled, bool conditionsEnabled)
            : base(c.Key, userUnits, ratioEnabled, functionEnabled)
        {
            this.Command = c;
            this.SpeciesList = species;
            this.ConditionsEnabled = conditionsEnabled;
            // CmdExceptions are rethrown unchanged. Any other failure is wrapped so the message
            // names the command and variable.
            try
            {
                // Initialize is virtual and runs inside this constructor, before any derived
                // constructor body. Overrides can rely on the fields set above, but not on fields
                // set by derived constructors.
                Initialize(c);
            }
            catch (SOLTAZO.Management.Command.CmdException) { throw; }
            catch (Exception x)
            {
                throw new SOLTAZO.Management.Command.CmdException("'{0}' command argument error. See inner exceptions messages for details.", c, x, this.VariableName);
            }
        }


        /* ********* A T T R I B U T E S ********* */
        protected readonly SOLTAZO.Management.Command.CmdLine Command;
        protected readonly SOLTAZO.CommonModels.TreeSpeciesList SpeciesList;

        /// <summary>The optional species argument passed from the user. May enclose multiple species when grouping is used.</summary>
        public string SpeciesArgument { get; private set; }
        public System.Collections.Generic.HashSet<SOLTAZO.CommonModels.TreeSpecies> SpeciesBounds { get; private set; }
        /// <summary>Any list of bounds pertaining to tree properties (DBH,HT,Risk, or Form) to be applied.</summary>
        public List<TreePropertyBound> TreeBounds { get; set; }
        /// <summary>Statement can contain conditions to restrict the tree sample. Some statements do not support conditions such as stand operability (maximum/minimum).</summary>
        public bool ConditionsEnabled { get; private set; }


        /// <summary>True if the statement contains species or tree property conditions.</summary>
        public bool HasConditions { get { return this.SpeciesArgument != null || this.HasTreeBounds; } }
        /// <summary>If the statement has specific tree property conditions.</summary>
        public bool HasTreeBounds { get { return this.TreeBounds != null && this.TreeBounds.Count > 0; } }


        protected virtual void Initialize(SOLTAZO.Management.Command.CmdLine c)
        {
            // The statement's own operator and value are at indexes 0 and 1. Conditions start at
            // index 2.
            this.InitializeBounds(c, 0, 1);

            int varArgIndex = 2;
            SOLTAZO.Management.Command.Argument varArg = c.ValidateArgument(varArgIndex, true, SOLTAZO.Management.Command.ArgType.Variable);
            // No condition arguments were given.
            if (varArg == null) return;

            // Checked only when condition arguments are actually present.
            if (!this.ConditionsEnabled)
                throw new SOLTAZO.Management.Command.CmdException("Operability statements that query stand '{0}' cannot contain conditional statements that select specific trees.", c, VariableName);

            if(varArg.Text.Equals("in", StringComparison.OrdinalIgnoreCase)){
                // The species or group name is at index 3.
                SetSpeciesBounds(c.ValidateArgument(3, SOLTAZO.Management.Command.ArgType.Variable).Value); 
                // varArgIndex becomes 4, and the error branch below uses it to tell which keyword
                // was expected.
                varArg = c.ValidateArgument(varArgIndex += 2, true, SOLTAZO.Management.Command.ArgType.Variable);
                if (varArg == null) return;     // no with conditions
            }


            // Parse tree constraints
            if (varArg.Text.Equals("with", StringComparison.OrdinalIgnoreCase))
            {
                TreeBounds = new List<TreePropertyBound>();
                ParseWithConditions(c, varArgIndex + 1);
            }
            else
            {
                // varArgIndex can only be 2 or 4 here, so any word other than 'with' throws.
                if (varArgIndex == 2)
                    throw new SOLTAZO.Management.Command.CmdException("Expected 'in' or 'with' identifier but found '{0}'.", c, varArg);
                else if (varArgIndex == 4)
                    throw new SOLTAZO.Management.Command.CmdException("Expected 'with' identifier but found '{0}'.", c, varArg);
            }
        }


        /// <summary>Parses the with condition syntax of statement e.g. ... with DBH >= 10.</summary>
        /// <param name="c"></param>
        /// <param name="varArgIndex">index of variable argument with property (DBH, HT, Risk, etc).</param>
        private void ParseWithConditions(SOLTAZO.Management.Command.CmdLine c, int varArgIndex)
        {
            string property = c.ValidateArgument(varArgIndex, SOLTAZO.Management.Command.ArgType.Variable).Text;

            TreePropertyBound tb;

            if (property.Equals(DBHBound.CmdKey_DBH, StringComparison.OrdinalIgnoreCase))
                tb = new DBHBound(this.UserUnits);

            else if (property.Equals(HTBound.CmdKey_HT, StringComparison.OrdinalIgnoreCase))
                tb = new HTBound(this.UserUnits);

            else if (property.Equals(BALBound.CmdKey_BAL, StringComparison.OrdinalIgnoreCase))
                tb = new BALBound(this.UserUnits);

            else if (property.Equals(FormBound.CmdKey_Form, StringComparison.OrdinalIgnoreCase))
                tb = new FormBound(this.UserUnits);

            else if (property.Equals(RiskBound.CmdKey_Risk, StringComparison.OrdinalIgnoreCase))
                tb = new RiskBound(this.UserUnits);

            else
                throw new SOLTAZO.Management.Command.CmdException("Unrecognized tree property '{0}'. Expected 'DBH' or 'HT'.", c, property);

            // Argument evaluation runs left to right. The operator is read at varArgIndex+1, then
            // varArgIndex becomes +2 and the value is read there.
            tb.InitializeBounds(c, varArgIndex + 1, varArgIndex += 2);
            TreeBounds.Add(tb);

            // Check to see if another with bound (spearated by 'and') has been defined
            if ((varArgIndex = varArgIndex + 2) < c.Arguments.Count)
                ParseWithConditions(c, varArgIndex);
        }


        /// <summary>Determines if a tree meets the conditions established by the statement.</summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public virtual bool InBounds(SOLTAZO.CommonModels.ITree t)
        {
            // Null bounds mean no restriction. The species must match, and every tree property
            // bound must also hold.
            if (this.SpeciesBounds != null && !this.SpeciesBounds.Contains(t.Species))
                return false;

            if (this.TreeBounds != null)
                foreach (TreePropertyBound c in this.TreeBounds)
                    if (!c.InBounds(t)) return false;

            return true;
        }

        public virtual bool InSpeciesBounds(SOLTAZO.CommonModels.ITree t)
        {
            if (this.SpeciesBounds != null && !this.SpeciesBounds.Contains(t.Species))
                return false;
            return true;
        }

        public virtual bool InTreeBounds(SOLTAZO.CommonModels.ITree t)
        {
            if (this.TreeBounds != null)
                foreach (TreePropertyBound c in this.TreeBounds)
                {
                    if (!c.InBounds(t))
                        return false;
                }
            return true;
        }

        private void SetSpeciesBounds(string species)
        {
            this.SpeciesArgument = species;

            // A group name can match several species. The HashSet removes duplicates and gives
            // fast Contains checks in InBounds.
            this.SpeciesBounds = new HashSet<SOLTAZO.CommonModels.TreeSpecies>(this.SpeciesList.FindAll(species));


            // bounds will rely on the arguments validity 
            if (SpeciesBounds.Count == 0)
                throw new SOLTAZO.Management.Command.CmdException("Species or group '{0}' has not been declared.", this.Command, this.SpeciesArgument);

        }

    }
}
