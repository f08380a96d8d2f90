/*
 * Turns a PRIORITY command block into a weighted scoring rule for trees and uses it to order
 * trees. Parse reads the child commands into per-variable weights, an optional RULES rank group,
 * an optional species rank set, a disorder ratio and a bin count. Sort and both BinSort overloads
 * split trees into partitions, score them with GetPriority, order them and then optionally apply
 * random swaps through Disorder. Each ordering call makes its own Random, seeded from the model's
 * RandomSeed when one is set so that runs repeat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SOLTAZO.Management.Command;
using SOLTAZO.Management.SpeciesControl;
using SOLTAZO.CommonModels;

namespace SOLTAZO.Management.Actions
{
	internal sealed class PriorityRule
	{
		#region Inner Types

		/// <summary>
		/// Tree variables that Parse accepts as weight keys; Enum.TryParse matches the child key
		/// against these names, so spelling and case must match exactly.
		/// </summary>
		private enum PriorityWeightCmdKeys
		{
			DBH,
			DBHI,
			BAL,
			HT,
			HTI,
			CR,
			MR,
			Grade,
			Risk
		}

		#endregion

		#region Constants

		/// <summary>
		/// Fixed child keys, checked with KeyEquals before a key is tried as a tree variable or a
		/// species rank set name.
		/// </summary>
		const string PriorityCmdKey_Rules = "RULES";
		const string PriorityCmdKey_Disorder = "DISORDER";
		const string PriorityCmdKey_Bins = "BINS";

		#endregion

		public PriorityRule(Activity action)
		{
			Action = action;
		}

		private RankStatementGroup Rankings { get; set; }

		private SpeciesRankSet SpeciesRankings { get; set; }

		/// <summary>
		/// Each weight stays 0 unless Parse sets it, so an unset variable adds nothing to a tree's
		/// priority.
		/// </summary>
		private double Weight_Species { get; set; }
		private double Weight_DBH { get; set; }
		private double Weight_DBHI { get; set; }
		private double Weight_BAL { get; set; }
		private double Weight_HT { get; set; }
		private double Weight_HTI { get; set; }
		private double Weight_CR { get; set; }
		private double Weight_MR { get; set; }
		private double Weight_Form { get; set; }
		private double Weight_Risk { get; set; }

		/// <summary>
		/// Each ordered list gets this ratio times its length in random swaps, rounded; 0 or less
		/// skips disordering.
		/// </summary>
		public double DisorderRatio { get; set; }

		/// <summary>
		/// Only the BinSort overload without a bins argument reads this, and it treats 0 or less as
		/// one bin.
		/// </summary>
		public int Bins { get; set; }

		internal readonly Activity Action;

		public TreePartition[] Sort(IEnumerable<ITree> trees, bool decsending = false)
		{
			// A seeded Random gives the same shuffle, bin choices and swaps on every run with the
			// same model seed.
			var r = (Action.Manager.Simulation.Model.RandomSeed != null) ?
				new Random(Action.Manager.Simulation.Model.RandomSeed.Value) : new Random();

			// Partitions are first shuffled by a random key; LINQ orderby is stable, so the
			// priority sort below keeps that random order among equal priorities, breaking ties at
			// random.
			var priorities = from t in Partition(trees, 10.0) orderby r.NextDouble() select t;
			TreePartition[] prioritized = null;
			if (decsending)
			{
				prioritized = (from t in priorities
							   orderby t.Priority descending
							   select t).ToArray();
			}
			else
			{
				prioritized = (from t in priorities
							   orderby t.Priority
							   select t).ToArray();
			}

			if (DisorderRatio > 0.0)
			{
				Disorder(prioritized, r);
			}
			return prioritized;
		}

		public List<TreePartition> BinSort(IEnumerable<ITree> trees)
		{
			var r = (Action.Manager.Simulation.Model.RandomSeed != null) ?
				new Random(Action.Manager.Simulation.Model.RandomSeed.Value) : new Random();

			// A factor of 1 makes each partition stand for at most one stem: a tree with 2.5 stems
			// yields ceil(2.5) = 3 partitions.
			IEnumerable<TreePartition> priorities = Partition(trees, 1.0);
			int bins = (Bins <= 0) ? 1 : Bins;
			TreeBin[] bs = new TreeBin[bins];

			for (int b = 0; b < bins; b++)
			{
				bs[b] = new TreeBin();
			}

			int count = 0;
			foreach (TreePartition tp in priorities)
			{
				// Bins are picked uniformly at random per partition, so bin sizes vary; the chosen
				// bin is also stored on the partition.
				tp.Bin = bs[r.Next(0, bins)];
				tp.Bin.Add(tp);
				count++;
			}

			foreach (TreeBin b in bs)
			{
				// Each bin is sorted and then disordered on its own, so disorder swaps never move
				// a partition to another bin.
				b.Sort();
			}

			if (DisorderRatio > 0.0)
			{
				foreach (TreeBin b in bs)
				{
					Disorder(b, r);
				}
			}

			List<TreePartition> tpList = new List<TreePartition>(count);
			// Round-robin merge: position 0 of every bin in array order, then position 1, and so
			// on, skipping exhausted bins. With bin A holding 3 and bin B holding 1 the result is
			// A0, B0, A1, A2.
			int maxCount = bs.Max(b => b.Count);
			int index = -1;
			while (++index < maxCount)
			{
				foreach (TreeBin tb in bs)
				{
					if (index < tb.Count)
					{
						tpList.Add(tb[index]);
					}
				}
			}
			return tpList;
		}

		/// <summary>
		/// Same partitioning, random binning, sorting and disorder as the other overload, but takes
		/// the bin count from the argument as given and returns the bins unmerged.
		/// </summary>
		public TreeBin[] BinSort(IEnumerable<ITree> trees, int bins)
		{
			var r = (Action.Manager.Simulation.Model.RandomSeed != null) ?
				new Random(Action.Manager.Simulation.Model.RandomSeed.Value) : new Random();

			IEnumerable<TreePartition> priorities = Partition(trees, 1.0);
			TreeBin[] bs = new TreeBin[bins];

			for (int b = 0; b < bins; b++)
			{
				bs[b] = new TreeBin();
			}

			foreach (TreePartition tp in priorities)
			{
				tp.Bin = bs[r.Next(0, bins)];
				tp.Bin.Add(tp);
			}

			foreach (TreeBin b in bs)
			{
				b.Sort();
			}

			if (DisorderRatio > 0.0)
			{
				foreach (TreeBin b in bs)
				{
					Disorder(b, r);
				}
			}

			return bs;
		}

		/// <summary>
		/// Lazily yields partitions, so GetPriority runs during enumeration. A tree whose Stems
		/// exceed minTreeFactor is split into ceil(Stems / minTreeFactor) partitions, each built
		/// with 1/parts and the same priority; with factor 10, 25 stems give 3 partitions of 1/3.
		/// </summary>
		private IEnumerable<TreePartition> Partition(IEnumerable<ITree> trees, double minTreeFactor)
		{
			foreach (ITree t in trees)
			{
				double p = GetPriority(t);
				if (t.Stems <= minTreeFactor)
				{
					yield return new TreePartition(t) { Priority = p };
				}
				else
				{
					int parts = (int)Math.Ceiling(t.Stems / minTreeFactor);
					for (int i = 0; i < parts; i++)
					{
						yield return new TreePartition(t, 1.0 / parts) { Priority = p };
					}
				}
			}
		}

		private void Disorder(IList<TreePartition> prioritized, Random random)
		{
			// Math.Round rounds halves to even: ratio 0.1 on 25 partitions gives round(2.5) = 2
			// swaps. The two indices are drawn independently and may coincide, so fewer partitions
			// than the swap count may move.
			int swaps = (int)Math.Round(DisorderRatio * prioritized.Count);
			for (int i = 0; i < swaps; i++)
			{
				int index0 = random.Next(0, prioritized.Count);
				int index1 = random.Next(0, prioritized.Count);
				TreePartition t = prioritized[index0];
				TreePartition other = prioritized[index1];
				prioritized[index0] = other;
				prioritized[index1] = t;
			}
		}

		/// <summary>
		/// Weighted sum over the tree's variables; a NaN value, or DBH or height the tree lacks, is
		/// skipped rather than turning the sum to NaN. Grade and Risk are always added. Example:
		/// DBH 30 with weight 1 and Risk 2 with weight -5 gives 30 - 10 = 20.
		/// </summary>
		private double GetPriority(ITree tree)
		{
			double p = 0f;
			if (Rankings != null)
			{
				// Adds the value of the first rule whose bounds hold the tree (0 if none), scaled
				// by the RULES weight.
				p += (Rankings.GetRank(tree) * Rankings.Weight);
			}
			if (SpeciesRankings != null)
			{
				p += (SpeciesRankings[tree.Species] * Weight_Species);
			}
			if (tree.HasDBH)
			{
				p += (tree.DBH * Weight_DBH);
			}
			if (!double.IsNaN(tree.DBHIncrement))
			{
				p += (tree.DBHIncrement * Weight_DBHI);
			}
			if (!double.IsNaN(tree.BAL))
			{
				p += (tree.BAL * Weight_BAL);
			}
			if (tree.HasHeight)
			{
				p += (tree.Height * Weight_HT);
			}
			if (!double.IsNaN(tree.HeightIncrement))
			{
				p += (tree.HeightIncrement * Weight_HTI);
			}
			if (!double.IsNaN(tree.CrownRatio))
			{
				p += (tree.CrownRatio * Weight_CR);
			}
			if (!double.IsNaN(tree.MortalityRate))
			{
				p += (tree.MortalityRate * Weight_MR);
			}
			p += (tree.Grade * Weight_Form);
			p += (tree.Risk * Weight_Risk);
			return p;
		}

		internal static PriorityRule Parse(CmdLine priorityCmd, Activity parent)
		{
			PriorityRule pr = new PriorityRule(parent);

			// The PRIORITY line itself takes no arguments and needs at least one child line; each
			// child may carry one argument at most.
			priorityCmd.ThrowIfArgsCountGT(0);

			priorityCmd.ThrowIfNoChildCmds();

			foreach (CmdLine subCmd in priorityCmd.ChildCmds)
			{
				subCmd.ThrowIfArgsCountGT(1);

				// Fixed keywords are checked first, then weight variable names, then species rank
				// set names, so a rank set named like a variable is never reached.
				if (subCmd.KeyEquals(PriorityCmdKey_Disorder)) // 'DISORDER X%'
				{
					// Disorder pattern
					pr.DisorderRatio = Math.Abs(subCmd.ValidateArgument(0, ArgType.Percent, false).Value);
				}
				else if (subCmd.KeyEquals(PriorityCmdKey_Bins)) // 'BINS #'
				{
					// Number of bins
					pr.Bins = Math.Abs(subCmd.ValidateArgument(0, ArgType.Int, false).Value);
				}
				else if (subCmd.KeyEquals(PriorityCmdKey_Rules)) // 'RULES'
				{
					pr.Rankings = new RankStatementGroup(subCmd, parent);
				}
				else // Variable weights/ranks
				{
					PriorityWeightCmdKeys key;
					if (Enum.TryParse(subCmd.Key, out key)) // Weight cmds matching 'DBH', 'DBHI', 'BAL', 'HT', 'HTI', 'CR', 'MR', 'Grade', 'Risk'
					{
						switch (key)
						{
							case PriorityWeightCmdKeys.DBH:
								pr.Weight_DBH = subCmd.ValidateArgument(0, ArgType.Int | ArgType.Double, false).Value;
								break;
							case PriorityWeightCmdKeys.DBHI:
								pr.Weight_DBHI = subCmd.ValidateArgument(0, ArgType.Int | ArgType.Double, false).Value;
								break;
							case PriorityWeightCmdKeys.BAL:
								pr.Weight_BAL = subCmd.ValidateArgument(0, ArgType.Int | ArgType.Double, false).Value;
								break;
							case PriorityWeightCmdKeys.HT:
								pr.Weight_HT = subCmd.ValidateArgument(0, ArgType.Int | ArgType.Double, false).Value;
								break;
							case PriorityWeightCmdKeys.HTI:
								pr.Weight_HTI = subCmd.ValidateArgument(0, ArgType.Int | ArgType.Double, false).Value;
								break;
							case PriorityWeightCmdKeys.CR:
								pr.Weight_CR = subCmd.ValidateArgument(0, ArgType.Int | ArgType.Double, false).Value;
								break;
							case PriorityWeightCmdKeys.Grade:
								pr.Weight_Form = subCmd.ValidateArgument(0, ArgType.Int | ArgType.Double, false).Value;
								break;
							case PriorityWeightCmdKeys.Risk:
								pr.Weight_Risk = subCmd.ValidateArgument(0, ArgType.Int | ArgType.Double, false).Value;
								break;
							case PriorityWeightCmdKeys.MR:
								pr.Weight_MR = subCmd.ValidateArgument(0, ArgType.Int | ArgType.Double, false).Value;
								break;
							default:
								// Reached only if PriorityWeightCmdKeys gains a member without a
								// matching case here.
								throw new CmdException("Priority weight variable '{0}' is recognized, but not implemented. This error should not occur, contact development team.", subCmd, subCmd.Key);
						}
					}
					else if (pr.Action.Manager.SpeciesManager.Ranks.Contains(subCmd.Key)) // Species rankings
					{
						// Only one species rank set is kept: a later species key replaces the set
						// and weight of an earlier one, just as a repeated weight key keeps its
						// last value.
						pr.SpeciesRankings = pr.Action.Manager.SpeciesManager.Ranks[subCmd.Key];
						pr.Weight_Species = subCmd.ValidateArgument(0, ArgType.Int | ArgType.Double, false).Value;
					}
					else
					{
						throw new CmdException("Unknown priority weight variable '{0}'.\r\nExpected keyword 'DISORDER X%', 'BINS #', a set of rule ranking statements 'RULES', or a sortable tree variable keyword followed by a weight value.\r\nRankable tree attributes include: 'DBH', 'DBHI', 'HT', 'HTI', 'MR', 'Grade', or 'Risk'.\r\nSee SOLTAZO help for more details.", subCmd, subCmd.Key);
					}
				}
			}

			return pr;
		}

		/// <summary>
		/// Renders the rule as a formula: each set term joined by ' + ' with weights to at most
		/// three decimals, then the disorder as a percent and the bin count. Example: DBH weight 1
		/// with ratio 0.05 gives 'DBH(cm) * 1 ~ [DISORDER = 5%]'.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			if (Rankings != null)
			{
				sb.Append("RULES * ");
				sb.Append(Rankings.Weight.ToString("0.###"));
			}

			if (SpeciesRankings != null)
			{
				if (sb.Length > 0)
				{
					sb.Append(" + ");
				}
				sb.Append(SpeciesRankings.Name);
				sb.Append(" * ");
				sb.Append(Weight_Species.ToString("0.###"));
			}
			if (Weight_DBH != 0.0)
			{
				if (sb.Length > 0)
				{
					sb.Append(" + ");
				}
				sb.Append("DBH(cm) * ");
				sb.Append(Weight_DBH.ToString("0.###"));
			}
			if (Weight_DBHI != 0.0)
			{
				if (sb.Length > 0)
				{
					sb.Append(" + ");
				}
				sb.Append("DBHI(cm/yr) * ");
				sb.Append(Weight_DBHI.ToString("0.###"));
			}
			if (Weight_BAL != 0.0)
			{
				if (sb.Length > 0)
				{
					sb.Append(" + ");
				}
				sb.Append("BAL(m2/ha) * ");
				sb.Append(Weight_BAL.ToString("0.###"));
			}
			if (Weight_HT != 0.0)
			{
				if (sb.Length > 0)
				{
					sb.Append(" + ");
				}
				sb.Append("HT(m) * ");
				sb.Append(Weight_HT.ToString("0.###"));
			}
			if (Weight_HTI != 0.0)
			{
				if (sb.Length > 0)
				{
					sb.Append(" + ");
				}
				sb.Append("HTI(m/yr) * ");
				sb.Append(Weight_HTI.ToString("0.###"));
			}
			if (Weight_CR != 0.0)
			{
				if (sb.Length > 0)
				{
					sb.Append(" + ");
				}
				sb.Append("CR(ratio) * ");
				sb.Append(Weight_CR.ToString("0.###"));
			}
			if (Weight_MR != 0.0)
			{
				if (sb.Length > 0)
				{
					sb.Append(" + ");
				}
				sb.Append("MR(ratio/yr) * ");
				sb.Append(Weight_MR.ToString("0.###"));
			}
			if (Weight_Form != 0.0)
			{
				if (sb.Length > 0)
				{
					sb.Append(" + ");
				}
				sb.Append("Grade * ");
				sb.Append(Weight_Form.ToString("0.###"));
			}
			if (Weight_Risk != 0.0)
			{
				if (sb.Length > 0)
				{
					sb.Append(" + ");
				}
				sb.Append("Risk * ");
				sb.Append(Weight_Risk.ToString("0.###"));
			}

			if (sb.Length == 0)
			{
				sb.Append("Not set; Default = DBH(cm) * 1");
			}

			if (DisorderRatio > 0.0)
			{
				sb.Append(" ~ [DISORDER = ");
				sb.Append((DisorderRatio * 100.0).ToString("0.#"));
				sb.Append("%]");
			}

			if (Bins > 0)
			{
				sb.Append(" in ");
				sb.Append(Bins);
				sb.Append(" BINS");
			}

			return sb.ToString();
		}
	}
}
