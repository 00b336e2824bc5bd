using System.Collections.Generic;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    /// <summary>
    /// Lock parameters of one lock protocol; the ObjectId is the protocol name ("tyra" or
    /// "harald") and each parameter's FileName refers to it.
    /// </summary>
    public class ParameterFile : IdentifiableObject
    {
        public string Name { get; set; } = string.Empty;

        public int Version { get; set; }

        public List<LockParameter> Parameters { get; set; } = new LockParameterCollection();
    }
}
