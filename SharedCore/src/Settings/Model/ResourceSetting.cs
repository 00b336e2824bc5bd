using SharedCore.Model;

namespace SharedCore.Settings.Model
{
    /// <summary>
    /// A stored setting of one resource: resource id, key and the value in text form.
    /// </summary>
    public class ResourceSetting : BaseObject
    {
        public string ResourceId { get; set; } = string.Empty;

        public string Key { get; set; } = string.Empty;

        public string Value { get; set; }
    }
}
