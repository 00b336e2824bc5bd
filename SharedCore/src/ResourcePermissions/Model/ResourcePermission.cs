using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SharedCore.Model;

namespace SharedCore.ResourcePermissions.Model
{
    /// <summary>
    /// A permission a role can grant, identified by a fixed Guid (ObjectId is its text form).
    /// Default is what a resource gets when the server does not know the permission. Modules
    /// declare theirs as public static fields of a subclass; GetAll finds them.
    /// </summary>
    public class ResourcePermission : IdentifiableObject
    {
        public ResourcePermission()
        {
        }

        public ResourcePermission(Guid id, string name, bool defaultState)
        {
            Id = id;
            ObjectId = id.ToString();
            Name = name;
            Default = defaultState;
        }

        public Guid Id { get; set; }

        public string Name { get; set; } = string.Empty;

        public bool Default { get; set; }

        /// <summary>
        /// The public static fields of T that hold a T.
        /// </summary>
        public static IEnumerable<T> GetAll<T>() where T : ResourcePermission
        {
            return typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
                .Select(f => f.GetValue(null))
                .OfType<T>()
                .ToList();
        }
    }
}
