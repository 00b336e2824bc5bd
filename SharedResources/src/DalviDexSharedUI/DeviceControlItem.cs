namespace SharedResources.AutomationIds.DalviDexSharedUI
{
    /// <summary>
    /// Format templates, not ready identifiers. Fill each placeholder with string.Format before a
    /// lookup. For example, Item with arguments 2 and 5 gives
    /// "com.renrito.Id.DeviceControlItem2_5".
    /// </summary>
    public class DeviceControlItem
    {
        public string Item => "com.renrito.Id.DeviceControlItem{0}_{1}";
        /// <summary>
        /// Takes three arguments, and the first two are joined with no separator. Argument order
        /// must match how the app builds the identifier.
        /// </summary>
        public string LockOperationButton => "com.renrito.Id.DeviceControlItem{0}{1}Button_{2}";
        public string WakeUpLabel => "com.renrito.Id.WakeUpDeviceControlItem{0}_{1}";
        public string HeaderLabel => "com.renrito.Id.HeaderDeviceControlItem{0}_{1}";
        public string DescriptionLabel => "com.renrito.Id.DescriptionDeviceControlItem{0}_{1}";
        /// <summary>
        /// Three placeholders here, while most templates in this class take two.
        /// </summary>
        public string BatteryStatuslayout => "com.renrito.Id.BatteryStatus{0}DeviceControlItemLayout{1}_{2}";
        public string LiftHandleBeforeLockingLayout => "com.renrito.Id.LiftHandleBeforeLockingDeviceControlItem{0}_{1}";
    }
}
