/*
 * JSON shape of a password: an integer mode, the value and a salt. JSONResource fills it from, and
 * copies it back to, a Resource.
 */
using Newtonsoft.Json;
using System;

namespace DalviDex.AssistedLiving.Server.Objects
{
    public class JSONPassword
    {
        [JsonProperty ("Mode")]
        public int Mode {
            get;
            set;
        }

        [JsonProperty ("Value")]
        public string Value {
            get;
            set;
        } = String.Empty;

        [JsonProperty ("Salt")]
        public string Salt {
            get;
            set;
        } = String.Empty;
    }

}
