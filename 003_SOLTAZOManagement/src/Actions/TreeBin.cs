/*
 * A list of tree partitions whose Retention total UpdateRetention refreshes from each partition's
 * ToRetain.
 */
using System.Collections.Generic;
using System.Linq;

namespace SOLTAZO.Management.Actions
{
  internal sealed class TreeBin : List<TreePartition>
  {
    public double Retention { get; set; }

    public static void UpdateRetention(IList<TreeBin> bins)
    {
      foreach (TreeBin b in bins)
      {
        b.Retention = (b.Count > 0 ? b.Sum(t => t.ToRetain) : 0);
      }
    }
  }
}
