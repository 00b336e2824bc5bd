// Stands in for Xam.Plugin.Media's PickMediaOptions and PhotoSize (Plugin.Media.Abstractions): how
// a picked photo is to be scaled and saved.
namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full,
        Custom,
        MaxWidthHeight
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;

        public bool SaveMetaData { get; set; } = true;

        public int CompressionQuality { get; set; } = 100;
    }
}
