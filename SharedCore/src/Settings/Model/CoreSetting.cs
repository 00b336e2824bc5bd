using SharedCore.Model;

namespace SharedCore.Settings.Model
{
    /// <summary>
    /// A stored core setting: its key and its value in text form.
    /// </summary>
    public class CoreSetting : BaseObject
    {
        public string Key { get; set; } = string.Empty;

        public string Value { get; set; }
    }
}
