using SharedUI.Controls.Repeaters;

namespace DalviDexSharedUI.CustomControls.Repeaters.Locks
{
    /// <summary>
    /// The 1 passed to the base constructor is handed on unchanged; its meaning lies in
    /// RenritoRepeater.
    /// </summary>
    public class LockRepeater : RenritoRepeater<LockCell, LockItem>
    {
        public LockRepeater() : base(1)
        {
        }
    }
}
