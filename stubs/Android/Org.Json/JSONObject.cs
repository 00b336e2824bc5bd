// Stands in for the Android API (Mono.Android): Org.Json.JSONObject over Newtonsoft's JObject.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Org.Json
{
    public class JSONObject : Java.Lang.Object
    {
        readonly JObject json;

        public JSONObject()
        {
            json = new JObject();
        }

        public JSONObject(string json)
        {
            this.json = JObject.Parse(json);
        }

        /// <summary>
        /// The value of the name as text; as in Java, a name without a value throws.
        /// </summary>
        public string GetString(string name)
        {
            if (!json.TryGetValue(name, out var token))
            {
                throw new KeyNotFoundException("No value for " + name);
            }
            return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }

        public override string ToString()
        {
            return json.ToString(Formatting.None);
        }
    }
}
