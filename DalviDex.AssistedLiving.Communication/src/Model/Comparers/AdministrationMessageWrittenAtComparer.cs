/*
 * Orders administration messages newest first by negating the WrittenAt comparison, so a message
 * written later sorts before an earlier one.
 */
#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace DalviDex.AssistedLiving.Communication.Model.Comparers
{
    public class AdministrationMessageWrittenAtComparer : IComparer<AdministrationMessage>
    {
        public int Compare(AdministrationMessage x, AdministrationMessage y)
        {
            return -x.WrittenAt.CompareTo(y.WrittenAt);
        }
    }
}
