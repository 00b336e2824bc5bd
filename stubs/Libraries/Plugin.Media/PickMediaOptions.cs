// Stands in for Xam.Plugin.Media's PickMediaOptions and PhotoSize (Plugin.Media.Abstractions): how
// a picked photo is to be scaled and saved.
namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Medium
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }

        public bool SaveMetaData { get; set; }

        public int CompressionQuality { get; set; }
    }
}
