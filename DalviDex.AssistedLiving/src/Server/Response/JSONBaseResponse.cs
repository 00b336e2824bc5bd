/*
 * Base mapping for response types: MapFromModel and MapToModel copy nothing and return true only
 * for a BaseObject, so overrides call them first as a type gate.
 */
using SharedCore.Model;
using SharedCore.Model.Mapper;

namespace DalviDex.AssistedLiving.Server.Response
{
    internal class JSONBaseResponse : IMappedModelObject
    {
        public virtual bool MapFromModel(object modelObject)
        {
            if( modelObject is BaseObject )
            {
                return true;
            }
            return false;
        }

        public virtual bool MapToModel(object modelObject)
        {
            if (modelObject is BaseObject)
            {
                return true;
            }
            return false;
        }
    }
}
