/*
 * Orders resource online statuses by the resource's Fullname and places statuses that have no
 * Resource after all others.
 */
#region ---------- Using Directives ----------------------------------------------------------- //
using SharedCore.Model;

using System;
using System.Collections.Generic;
#endregion

namespace DalviDex.AssistedLiving.Communication.Model.Comparers
{
    public class ResourceNameComparer : IComparer<ResourceOnlineStatus>
    {
        #region ---------- IComparer methods ---------------------------------------------------- //
        public int Compare(ResourceOnlineStatus x, ResourceOnlineStatus y)
        {
            if (x.Resource == null && y.Resource == null)
            {
                return 0;
            }
            else if (x.Resource == null)
            {
                // Returning 1 when only x has no resource pushes null resources to the end; two
                // null resources compare as equal.
                return 1;
            }
            else if (y.Resource == null)
            {
                return -1;
            }
            else
            {
                // string.CompareTo compares using the current culture.
                return x.Resource.Fullname.CompareTo(y.Resource.Fullname);
            }
        }
        #endregion

    }
}
