namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    /// <summary>
    /// Base for both firmware screens. List entries take one argument, e.g. index 2 gives
    /// "com.renrito.Id.DownloadedTemplate_2".
    /// </summary>
    public class FirmwarePage
    {
        public string FirmwareListHeader => "com.renrito.Id.FirmwareListHeader_{0}";
        public string FirmwareList => "com.renrito.Id.FirmwareCollection";
        public string DownloadedTemplate => "com.renrito.Id.DownloadedTemplate_{0}";
        public string ToDownloadTemplate => "com.renrito.Id.ToDownloadTemplate_{0}";
        public string DownloadButton => "com.renrito.Id.FirmwareTemplate_DownloadButton_{0}";
    }
}
