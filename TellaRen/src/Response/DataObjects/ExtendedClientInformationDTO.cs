/*
 * Carries one client's identity, address, contact and note fields as settable properties with no
 * logic, so every value comes from whoever creates or fills the object.
 */
using System;

namespace TellaRen.Response.DataObjects
{
    /// <summary>
    /// Client details. All string fields default to empty rather than null.
    /// </summary>
    public class ExtendedClientInformationDTO
    {
        public Int32 Id { get; set; }
        public String Firstname { get; set; } = string.Empty;
        public String Lastname { get; set; } = string.Empty;
        public String StreetAddress { get; set; } = string.Empty;
        public String ZipCode { get; set; } = string.Empty;
        public String City { get; set; } = string.Empty;
        public String SocialSecuritNumber { get; set; } = string.Empty;
        public String Phonenumber { get; set; } = string.Empty;
        public String Comment { get; set; } = string.Empty;
        public String ExternalID { get; set; } = String.Empty;

        /// <summary>
        /// Leaves Id at 0 and each string at its empty default until a caller sets it.
        /// </summary>
        public ExtendedClientInformationDTO() { }
    }
}
