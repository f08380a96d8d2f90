/*
 * Tracks one tree's live stems, stems to cut and stems to retain, optionally scaled by a ratio;
 * partitions sort by Priority.
 */
using System;

using SOLTAZO.CommonModels;

namespace SOLTAZO.Management.Actions
{
  internal sealed class TreePartition : IComparable<TreePartition>
  {
    public readonly ITree Tree;
    public readonly double Live;

    public double ToCut;
    public double ToRetain;

    public TreeBin Bin;
    public double Priority;

    /// <summary>
    /// Stems not yet assigned; e.g. Live 10, ToCut 3, ToRetain 2 leaves 5.
    /// </summary>
    public double RetentionRoom => Live - ToCut - ToRetain;

    public TreePartition(ITree tree)
    {
      Tree = tree;
      Live = tree.Stems;
      ToCut = tree.StemsToCut;
    }

    public TreePartition(ITree tree, double ratio)
    {
      Tree = tree;
      Live = tree.Stems * ratio;
      ToCut = tree.StemsToCut * ratio;
    }

    public int CompareTo(TreePartition other)
    {
      return this.Priority.CompareTo(other.Priority);
    }
  }
}
