/*
 * Base for activity statement groups that turn each child command of one command line into a typed
 * statement. The child's key is parsed as the TEnumKey enum and passed to a subclass-supplied
 * factory. Statements are built once, from the constructor, in child order.
 */
using SOLTAZO.Management.Command;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLTAZO.Management.Actions
{
    // Base class for control statements that execute in activity period
    internal abstract class StatementGroup<TEnumKey, TStatement>
        where TStatement : BoundedStatement
        where TEnumKey : struct
    {
        protected readonly Activity Prescription;
        protected readonly CmdLine Cmd;

        protected abstract TStatement InitializeStatement(TEnumKey key, CmdLine cmd, UnitSystems userUnits);

        public StatementGroup(CmdLine cmd, Activity parent)
        {
            Cmd = cmd;
            this.Prescription = parent;
            Statements = new List<TStatement>();
            // Initialize is virtual and runs inside this base constructor, so an override and
            // InitializeStatement execute before any derived constructor body has run.
            Initialize();
        }

        public List<TStatement> Statements { get; private set; }

        #region methods

        /// <summary>
        /// Children whose key matches an entry of omitCmds, ignoring case, are skipped; the
        /// constructor's call passes an empty array, so none are skipped there. A null from
        /// InitializeStatement throws, naming the key and the statement type.
        /// </summary>
        protected virtual void Initialize(params string[] omitCmds)
        {
            if (Cmd.HasChildCmds)
            {
                foreach (var child in Cmd.ChildCmds)
                {
                    if (omitCmds == null || !omitCmds.Contains(child.Key, StringComparer.OrdinalIgnoreCase))
                    {
                        var key = child.ParseKey<TEnumKey>();
                        var statement = InitializeStatement(key, child, this.Prescription.UserUnits);
                        if (statement == null)
                        {
                            throw new CmdException("Command keyword '{0}' is recognized, but not implemented as a '{1}'. " +
                                "This error should not occur, please contact development team.",
                                                   child, key, typeof(TStatement).Name);
                        }

                        this.Statements.Add(statement);
                    }
                }
            }
        }

        public override string ToString()
        {
            return this.Prescription.Name + "." + Cmd.Key;
        }

        #endregion methods
    }
}
