namespace RalriTra.Device
{
    /// <summary>
    /// Contains all constants and messages that DalviDex Client need to be synchronized with
    /// </summary>
    public static class DalviDexBroadcastReceiverContract
    {
        public static readonly string REQUEST_SERVICE_START = "DalviDex.Service.Start";
        public static readonly string REQUEST_SERVICE_STOP = "DalviDex.Service.Stop";
		public static readonly string REQUEST_MOVE_TO_BACK = "DalviDex.Service.MoveToBack";

    }
}
