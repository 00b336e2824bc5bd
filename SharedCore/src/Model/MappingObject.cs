/*
 * Abstract subclass of BaseObject that adds no members.
 */
using SharedCore.Model.Mapper;
using Newtonsoft.Json;

namespace SharedCore.Model
{
    public abstract class MappingObject : BaseObject
    {
    }
}
