using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.Model
{
    /**
     * Abstract base class for Renrito Storage model objects
     * Defines a named RenritoStorageObject
     */
    public abstract class RenritoObjectHolder : IdentifiableObject
    {
        /// <summary>
        /// Each subclass reports its own holder type.
        /// </summary>
        abstract public RenritoObjectHolderType GetRenritoObjectHolderType();

        /// <summary>
        /// Per-instance cache keyed by type, concurrent so it can be read and filled from several
        /// threads.
        /// </summary>
        public ConcurrentDictionary<Type, object> ObjectHolderCache { get; } = new ConcurrentDictionary<Type, object>();

        public String Fullname { get; set; } = string.Empty;

    }

    /**
     * Comparing RenritoObject Holder objecsts
     * Return a integer value indicating the relative values of x or y.
     */
    public class RenritoObjectHolderComparer<T> : IComparer<T> where T : RenritoObjectHolder
    {
        readonly bool Ascending;

        public RenritoObjectHolderComparer(bool ascending)
        {
            Ascending = ascending;
        }

        public int Compare(T x, T y)
        {
            // Ordinal sign is flipped for descending; Fullname must not be null on x.
            return x.Fullname.CompareTo(y.Fullname) * (Ascending ? 1 : -1);
        }
    }


    /**
     * Collection storage model object collection for RenritoObjectHolder objects
     */
    public class RenritoObjectHolderCollection<T> : IdentifiableObjectCollection<T> where T : RenritoObjectHolder, new()
    {
    }
}
