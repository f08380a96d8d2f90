/*
 * Treats two ITree instances as equal when their IDs match and hashes by ID, so ID alone decides
 * equality.
 */
using System.Collections.Generic;

namespace SOLTAZO.CommonModels
{
    internal sealed class TreeIDEqualityComparer : EqualityComparer<ITree>
    {      
        public override bool Equals(ITree x, ITree y)
        {
            return x.ID == y.ID;
        }

        public override int GetHashCode(ITree obj)
        {
            return obj.ID.GetHashCode();
        }
    }

}
