using SharedCore.Model;
using SharedCore.Model.Mapper;

namespace SharedCore.Server.Json.Objects
{
    /// <summary>
    /// Base of the JSON objects a server sends and receives; maps to and from any model object.
    /// Subclasses call the base first and then copy their own fields.
    /// </summary>
    public class JsonBaseObject : IMappedModelObject
    {
        public virtual bool MapFromModel(object modelObject)
        {
            return modelObject is BaseObject;
        }

        public virtual bool MapToModel(object modelObject)
        {
            return modelObject is BaseObject;
        }
    }
}
