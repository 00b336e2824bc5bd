/*
 * A plain settings record with value, options and position numbers, plus file name and key strings
 * that both default to empty.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class LockParameter : BaseObject
    {
        internal int Value { get; set; }
        internal int Options { get; set; }
        internal int Position { get; set; }
        internal string FileName { get; set; } = string.Empty;
        internal string Key { get; set; } = string.Empty;
    }
}
