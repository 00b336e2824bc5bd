using SharedCore.Model.Mapper;

namespace SharedCore.Server.License
{
    /// <summary>
    /// Maps the registration answers into their models; the field copying is done by the mapped
    /// types themselves.
    /// </summary>
    public class LicenseObjectMapper : ObjectMapper
    {
    }
}
