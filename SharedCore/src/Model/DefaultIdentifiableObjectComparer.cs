/*
 * Orders objects by a culture-sensitive comparison of their ToString results; a null argument
 * throws when ToString is called on it.
 */
using System.Collections.Generic;

namespace SharedCore.Model
{
    /// <summary>
    /// Default comparer implementing x.ToString().CompareTo(y.ToString())
    /// </summary>
    public class DefaultIdentifiableObjectComparer<T> : IComparer<T>
        where T : class, new()
    {
        public int Compare(T x, T y)
        {
            return x.ToString().CompareTo(y.ToString());
        }
    }
}
