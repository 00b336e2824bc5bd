#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using SharedCore.Model;

#endregion

namespace DalviDex.AssistedLiving.Communication.Model
{
    /// <summary>
    /// Describes an online device that one or more apps are running on. 
    /// </summary>
    public class OnlineDevice : IdentifiableObject, ICloneable
    {
        /// <summary>
        /// List of <see cref="AppType"/> of the apps in use on the device. 
        /// </summary>
        public List<AppType> AppInUses { get; internal set; } = new List<AppType>();

        /// <summary>
        /// Name of the device given by the owner of the device. 
        /// </summary>
        public string Name { get; internal set; } = string.Empty;

        /// <summary>
        /// Phonenumber of the device given by the owner of the device. 
        /// </summary>
        public string Phonenumber { get; internal set; } = string.Empty;

        /// <summary>
        /// Creates a clone of the <see cref="OnlineDevice"/>
        /// </summary>
        /// <returns>Clone of <see cref="OnlineDevice"/></returns>
        public object Clone()
        {
            // Deep copy, so the AppInUses list of the copy can be changed without affecting this
            // instance.
            OnlineDevice clone = new OnlineDevice();

            clone.ObjectId = string.Copy(this.ObjectId);
            // ToArray copies the list before AddRange. The clone gets its own list and starts with
            // the same app types.
            clone.AppInUses.AddRange(this.AppInUses.ToArray());
            clone.Name = string.Copy(this.Name);
            clone.Phonenumber = string.Copy(this.Phonenumber);

            return clone;
        }
    }

    /// <summary>
    /// <see cref="ConcurrentObservableList{T}"/> of online devices. 
    /// </summary>
    public class OnlineDeviceCollection : ConcurrentObservableList<OnlineDevice>
    {
    }
}
