using SharedCore.Model.Mapper;

namespace SharedCore.Server.License
{
    /// <summary>
    /// Maps the registration objects of the licence activation to their models.
    /// </summary>
    public class LicenseObjectMapper : ObjectMapper
    {
        public LicenseObjectMapper()
        {
        }
    }
}
