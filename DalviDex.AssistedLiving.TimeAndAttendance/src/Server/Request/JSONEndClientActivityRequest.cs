/*
 * Carries the JSON body sent when a client activity ends: the receipt, the end times, double
 * manning, and the notes, services and specified times recorded during the visit.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Request
{
    /// <summary>
    /// Body of a client activity end; only the receipt field of the receipt type used is set.
    /// </summary>
    internal class JSONEndClientActivityRequest
    {
        /// <summary>
        /// The four receipt fields have no initial value, so any field not set stays null and,
        /// under Newtonsoft's default settings, is written as null.
        /// </summary>
        [JsonProperty("LockId")]
        public string LockId { get; set; }
        [JsonProperty("NFCTag")]
        public string NFCTag { get; set; }
        [JsonProperty("QRCode")]
        public string QRCode { get; set; }
        [JsonProperty("BluetoothTag")]
        public string BluetoothTag { get; set; }
        /// <summary>
        /// EndTime and EndedAt start as empty strings rather than null.
        /// </summary>
        [JsonProperty("EndTime")]
        public string EndTime { get; set; } = string.Empty;
        [JsonProperty("EndedAt")]
        public string EndedAt { get; set; } = string.Empty;
        [JsonProperty("DoubleManned")]
        public bool DoubleManned { get; set; }
        [JsonProperty("Notes")]
        public List<JSONNote> Notes { get; set; } = new List<JSONNote>();
        [JsonProperty("ProvidedServices")]
        public List<JSONProvidedService> ProvidedServices { get; set; } = new List<JSONProvidedService>();
        [JsonProperty("SpecifiedTimes")]
        public List<JSONSpecifiedTime> SpecifiedTimes { get; set; } = new List<JSONSpecifiedTime>();
    }
}
