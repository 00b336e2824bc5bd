/*
 * An empty response: it adds no fields to AbstractResponse.
 */
using SharedCore.Response;

namespace DalviDex.AssistedLiving.Communication.Response
{
    public class ReportAdministrationMessageReadByResponse : AbstractResponse
    {
    }
}
