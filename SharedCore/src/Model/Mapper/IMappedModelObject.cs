/*
 * Copies values from or to a model object, with each direction returning a bool.
 */
namespace SharedCore.Model.Mapper
{
    public interface IMappedModelObject
    {
        bool MapFromModel(object modelObject);

        bool MapToModel(object modelObject);
    }
}
