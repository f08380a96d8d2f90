/*
 * Declares an equality-comparing contract that derives a grouping key of type T from a tree.
 */
using System;
using System.Collections.Generic;

namespace SOLTAZO.CommonModels.Validation
{
    public interface ITreeGroupKey<T> : IEqualityComparer<T>, IEquatable<T>
    {
        T GetKey(ITree tree);
    }
}
