using SharedCore.Helpers;

namespace DalviDex.AssistedLiving.PersonalAssistance
{
    internal static class StringExtensions
    {
        /// <summary>
        /// Reads a server answer's JSON text into T, as JsonHelper does.
        /// </summary>
        internal static T DeserializeObject<T>(this string json)
        {
            return JsonHelper.DeserializeObject<T>(json);
        }
    }
}
