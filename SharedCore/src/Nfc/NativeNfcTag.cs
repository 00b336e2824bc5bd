namespace SharedCore.Nfc
{
    /// <summary>
    /// A tag read by the platform's NFC reader: its id and the text of its record.
    /// </summary>
    public class NativeNfcTag
    {
        public string Id { get; set; } = string.Empty;

        public string Rtd { get; set; } = string.Empty;
    }
}
