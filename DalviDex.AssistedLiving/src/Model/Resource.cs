/*
 * Storage model for a resource: name, login and password fields, a password mode, a must-change
 * flag and a signing method; most setters are internal, so only this assembly can change them.
 */
using System.Collections.Concurrent;
using Newtonsoft.Json;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.Model
{
    /**
     * Resource storage model object
     * Contains all fields from Resource storage model.
     */
    public class Resource : IdentifiableObject
    {
        internal int PasswordMode { get; set; }
        public bool MustChangePassword { get; internal set; }
        public SigningMethod AssistanceSigningMethod { get; set; }
        /// <summary>
        /// Built on each read from Firstname and Lastname joined by one space and cannot be set;
        /// "Ana" and "Berg" give "Ana Berg", two empty names give a single space.
        /// </summary>
        public string Fullname { 
            get
            {
                return $"{Firstname} {Lastname}";
            }
        }
        public string Firstname { get; internal set; } = string.Empty;
        public string Lastname { get; internal set; } = string.Empty;
        public string NationalIdNumber { get; internal set; } = string.Empty;
        public string LoginName { get; internal set; } = string.Empty;
        public string PasswordValue { get; internal set; } = string.Empty;
        public string PasswordSalt { get; internal set; } = string.Empty;

    }

    /**
     * Resource storage model object collection for Resource objects
     */
    public class ResourceCollection : IdentifiableObjectCollection<Resource>
    {
    }
}
