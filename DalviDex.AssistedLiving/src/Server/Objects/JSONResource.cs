/*
 * Moves a Resource's first and last name, national ID number, login name, signing method and
 * password between the model and this JSON shape. Both mapping methods call the base mapping
 * first. They return false if that fails or the object is not a Resource, and copy fields only
 * after both checks pass. Password fields travel nested in a JSONPassword instead of flat on the
 * object.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.Model;

namespace DalviDex.AssistedLiving.Server.Objects
{
    public class JSONResource : JsonIdentifiableObject
    {
        [JsonProperty("FirstName")]
        public string FirstName { get; set; } = string.Empty;

        [JsonProperty("LastName")]
        public string LastName { get; set; } = string.Empty;

        [JsonProperty("NationalIdNumber")]
        public string NationalIdNumber { get; set; } = string.Empty;

        [JsonProperty("LoginName")]
        public string LoginName { get; set; } = string.Empty;

        /// <summary>
        /// Has no initializer, so it stays null when the JSON omits it; MapToModel checks for this.
        /// </summary>
        [JsonProperty("Password")]
        public JSONPassword Password { get; set; }

        [JsonProperty("OrganizationRoles")]
        public List<JSONClientOrganizationRolesKeyValuePair> OrganizationRoles {
            get;
            set;
        } = new List<JSONClientOrganizationRolesKeyValuePair>();

        [JsonProperty ("AssistanceSigningMethod")]
        public SigningMethod AssistanceSigningMethod {
            get;
            set;
        }

        public override bool MapFromModel(object modelObject)
        {
            // A base mapping failure stops the call before any field here is read or written.
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is Resource resource)
            {
                FirstName = resource.Firstname;
                LastName = resource.Lastname;
                NationalIdNumber = resource.NationalIdNumber;
                LoginName = resource.LoginName;
                AssistanceSigningMethod = resource.AssistanceSigningMethod;

                // A fresh JSONPassword is built on every call, so the three password fields always
                // reflect the current resource.
                Password = new JSONPassword()
                {
                    Mode = resource.PasswordMode,
                    Salt = resource.PasswordSalt,
                    Value = resource.PasswordValue
                };

                return true;
            }
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }

            if (modelObject is Resource resource)
            {
                resource.Firstname = FirstName;
                resource.Lastname = LastName;
                resource.NationalIdNumber = NationalIdNumber;
                resource.LoginName = LoginName;
                resource.AssistanceSigningMethod = AssistanceSigningMethod;

                // A null Password leaves the resource's mode, salt and value untouched, so JSON
                // without a password never clears a stored one.
                if (Password != null)
                {
                    resource.PasswordMode = Password.Mode;
                    resource.PasswordSalt = Password.Salt;
                    resource.PasswordValue = Password.Value;
                }

                return true;
            }
            return false;
        }
    }
}
