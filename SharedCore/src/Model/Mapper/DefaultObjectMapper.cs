/*
 * Concrete ObjectMapper that adds nothing, so the base mapper can be instantiated.
 */
namespace SharedCore.Model.Mapper
{
    public class DefaultObjectMapper : ObjectMapper
    {
        public DefaultObjectMapper()
        { }
    }
}
