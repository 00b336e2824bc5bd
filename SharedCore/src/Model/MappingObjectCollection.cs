/*
 * Base object collection limited to MappingObject subclasses; it adds no members.
 */
using SharedCore.Model.Mapper;
using Newtonsoft.Json;

namespace SharedCore.Model
{
    public class MappingObjectCollection<T> : BaseObjectCollection<T>
        where T : MappingObject, new()
    {
    }
}
