/*
 * A plain List of BaseObject items with no members of its own.
 */
using System.Collections.Generic;

namespace SharedCore.Model
{
    public class BaseObjectCollection<T> : List<T> where T : BaseObject
    {
    }
}
